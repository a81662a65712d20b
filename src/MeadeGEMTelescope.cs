namespace ASCOM.UniversalMeade
{
    using System;
    using ASCOM;
    using ASCOM.DeviceInterface;

    // GEM focuser must be aligned to celestial pole (Azimuth near 360 or 0)

    public class MeadeGEMTelescope : MeadeAutostarIITelescope
    {
        public MeadeGEMTelescope() : base()
        {
            this.driverName("Meade GEM Telescope");
        }

        /// <summary>
        /// On the west side of the pier, each direction is swapped with its opposite (north with
        /// south, east with west), because the tube is flipped relative to the east side.
        /// </summary>
        protected override char convertDirectionToLetter(GuideDirections Direction)
        {
            char retVal = 'n';
	    // The meade hand controller, when set to scope to the north pole, points the North Button toward the celestial pole
	    // (In a GEM mode in particular with the pier available, you must rotate the scope to point in the desired direction or short tube/pier collistions may occur)
            if (this.SideOfPier == PierSide.pierEast)
            {
                    switch (Direction)
		    {
                        case GuideDirections.guideNorth: retVal = 'n';  // Moves toward celestial pole until pier is directly overhead
                    			    break;
                        case GuideDirections.guideSouth: retVal =  's';  // Moves away from the celestial pole, then the pier moves past directly over head
						    // Note that the pier would then reach directly in front of the scope boby where ther might not be room to clear the scope 
						    // unless the scope is aimed away from the celestial pole before pulseguiding this direction
                    			    break; 
                        case GuideDirections.guideEast: retVal =  'e';  // Turns the scope toward the East from 150 to 153 or 205 to 202 pending the initial direction (without tracking)
                    			    break; 
                        case GuideDirections.guideWest: retVal = 'w';   // Turns the scope toward the West from 150 to 147 or 205 to 208 pending the initial direction (without tracking)
                    			    break; 
			default: break;
		    }
	    }
	    else  // SideofPier West
            {
                    switch (Direction)
		    {
                        case GuideDirections.guideNorth: retVal = 's';  // Moves away from the celestial pole, pier moves toward directly overhead
                    			    break;
                        case GuideDirections.guideSouth: retVal = 'n';   // Moves toward the celestial pole, then the pier moves past directly over head
						    // Note that the pier would then reach directly in front of the scope boby where ther might not be room to clear the scope 
						    // unless the scope is aimed away from the celestial pole before pulseguiding this direction
                    			    break; 
                        case GuideDirections.guideEast: retVal =  'w';  // Turns the scope toward the East from 150 to 153 or 205 to 202 pending the initial direction (without tracking)
                    			    break; 
                        case GuideDirections.guideWest: retVal =  'e';  // Turns the scope toward the West from 150 to 147 or 205 to 208 pending the initial direction (without tracking)
                    			    break; 
			default: break;
		    }
		}
            return retVal;
        }

        public override PierSide SideOfPier
        {
            get
            {
                    PierSide retVal = PierSide.pierUnknown;
                    string s = SerialComm.CommandString(":Gm#");
                    double LHADeg = 0;
                    if (s.Length > 0)
                    {
			// If the reply is empty, LHADeg stays 0.
			LHADeg = mUtilities.DMSToDegrees(s);
		    }
                    SerialComm.tl.LogMessage("SOP", s);
		    // The hour angle is wrapped into the range -12 to +12 hours. For example, sidereal
		    // time 1 h minus RA 23 h gives -22 h, which becomes +2 h.
		    double hourAngle = this.SiderealTime - this.RightAscension;
		    if (hourAngle < -12) hourAngle += 24;
		    if (hourAngle > 12) hourAngle -= 24;
                    // The pier side is chosen from the hour angle sign together with the ":Gm"
                    // angle.
                    if ((hourAngle < 0.0 && LHADeg >= -90) || (hourAngle >= 0 && LHADeg > 90))
		    {
		      retVal = PierSide.pierEast;
		    }
                    else
                    {
		      retVal = PierSide.pierWest;
		    }
                    return retVal;
            }
            set
            {
                throw new ASCOM.MethodNotImplementedException("SideOfPier");
            }
        }

        public override AlignmentModes AlignmentMode // GEM
        {
            get
            {
                char c = Convert.ToChar(6);
                String s = Convert.ToString(c);  // This is the character representation of the ACK character
                string mode = SerialComm.CommandString(s);
                var retVal = ASCOM.DeviceInterface.AlignmentModes.algGermanPolar;
                // An empty ACK reply throws here. Unknown letters default to German polar.
                switch (mode[0])
                {
                    case 'A':
                        retVal = ASCOM.DeviceInterface.AlignmentModes.algAltAz;
                        break;
                    case 'P':
                        retVal = ASCOM.DeviceInterface.AlignmentModes.algPolar;
                        break;
                    case 'G':
                    case 'l':
                    default:
                        retVal = ASCOM.DeviceInterface.AlignmentModes.algGermanPolar;
                        break;
                }
                return retVal;
            }
        }
    }
}
