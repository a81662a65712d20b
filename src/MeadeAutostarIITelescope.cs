namespace ASCOM.UniversalMeade
{
    using System;
    using System.Globalization;
    using ASCOM.DeviceInterface;
	
    // An Autostar II telescope operates as an ALT/AZ mount.  
    // Therefore you must allow for rotation of the field if you use RA and Dec options.
    // Support routines to translate between a local geometry and a sky geometry is left to 
    // the driver developer.
    // Basically you have 4 options if you use this method:
    //  1) Limit the viewing window to a small enough area that rotation is insignificant
    //  2) Limit imaging to a star centered on the RA axis
    //  3) Limit azimuth to near the celestial pole
    //  4) Alignment is mostly done in Alt/Az mode and therefore
    //     tracking is limited to less than the total time 
    //     it takes to actually see field rotation, or you use the On the fly turn feature of theMeade
    public class MeadeAutostarIITelescope : MeadeTelescope
    {
        /// <summary>
        /// Writes the message both to the console and to the trace log.
        /// </summary>
        private static void consoleMessage(String s)
        {
            System.Console.WriteLine(s);
            SerialComm.tl.LogMessage("Console Message    >>>> ", s);
        }

        private static void consoleMessage(double d)
        {
            System.Console.WriteLine(d);
            SerialComm.tl.LogMessage("Console Message    >>>> ", d.ToString());
        }

        public MeadeAutostarIITelescope() : base()
        {
            this.driverName("Meade Autostar II Telescope");
            // The hand controller can only move at pass the command low at 1.5 deg or higher, 
	    // but authors of diagnostic tools and autoguiding software will send the command lower.
            // therfore drop the minimum to allow for testing capability and continue onwards. 
	    // The earth turning only moves 15 deg/hr, so higher speeds will be borrowed from other variations
	    // and used for correcting position as needed pending future tests.
	    SerialComm.CommandBlind(":Rg15.0");
        }

        public override bool CanSetPark // Yes
        {
            get
            {
                return true;
            }
        }

        public override void SetPark()
        {
            SerialComm.CommandBlind(":hS#"); // Tell the scope to accept the current position as the parked position
        }

        public override bool CanPark // Yes
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Does nothing if already parked. mAtPark becomes true only after ":D#" reports that
        /// movement has stopped.
        /// </summary>
        public override void Park()
        {
            if (!mAtPark)
            {
                SerialComm.CommandBlind(":hP#");  // send the move command to the return to the parked position
                consoleMessage("Slewing? " + Slewing);  // is it moving
                try
                {
                    while (this.Slewing)  // watch it move back to park
                    {
                        // Wait a bit then verify movement is complete
                        mUtilities.WaitForMilliseconds(100);
                    }
                    SerialComm.tl.LogMessage("MeadeTelescope Park", "Slew Completed");
                    this.mAtPark = true;
                }
                catch (Exception)
                {
                    throw new ASCOM.InvalidOperationException("Park failed");
                }
            }                        
        }

        public override bool CanPulseGuide // Yes
        {
            get
            {
                return true;
            }
        }

        public override bool CanSlew
        {
            get
            {
                return true;
            }
        }

        public override bool CanSlewAltAz
        {
            get
            {
                return false;
            }
        }

        public override bool CanSlewAltAzAsync
        {
            get
            {
                return false;
            }
        }

        public override void SlewToTargetAzAlt()
        {
            throw new ASCOM.MethodNotImplementedException("SlewToTargetAzAlt");
        }

        public override void SlewToTargetAzAltAsync()
        {
            throw new ASCOM.MethodNotImplementedException("SlewToTargetAzAltAsync");
        }

        public override double TargetAzimuth
        {
            get
            {
                // The target azimuth is returned from the cached field, not read back from the
                // mount.
                if (mTargetAzimuthNotSet)
                    throw new ASCOM.ValueNotSetException("Target Azimuth was not set before a Target Azimuth read");
                return mTargetAzimuth;
            }
            set
            {
                try
                {
                    SerialComm.tl.LogMessage("Set Azimuth", "Azimuth");
                    string azi = mUtilities.DegreesToDMS(value, " ", ":", "", 0);
                    if (value >= 0) azi = "+" + azi;
                    SerialComm.CommandBool(":Sz" + azi + "#");   // ignore and hope for the best.
                    this.mTargetAzimuth = value;
                    mTargetAzimuthNotSet = false;
                    SerialComm.tl.LogMessage("Set Azimuth result", "Azimuth set to " + azi);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public override double TargetAltitude
        {
            get
            {
                if (mTargetAltitudeNotSet) 
                    throw new ASCOM.ValueNotSetException("Target Altitude was not set before a Target Altitude read");
	        return mTargetAltitude;
            }
            set
            {
                try
                {
                    consoleMessage("trying to set target Altitude");
                    if (value < -90.0 || value > 90.0)
                    {
                        throw new ASCOM.InvalidValueException("Target Altitude out of range");
                    }
                    string alt = mUtilities.DegreesToDMS(value, " ", ":", "", 0);
                    if (value >= 0) alt = "+" + alt;
                    SerialComm.CommandBool(":Sa" + alt + "#"); 
                    // This line sends the ":Sa" command a second time in order to log its result.
                    consoleMessage("serial command sent " + SerialComm.CommandBool(":Sa" + alt + "#")); // ignore and hope for the best.
                    this.mTargetAltitude = value;
                    mTargetAltitudeNotSet = false;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public override void PulseGuide(GuideDirections Direction, Int32 Duration)
        {
            if (!SerialComm.IsConnected())
            {
                    throw new ASCOM.NotConnectedException("Telescope is not connected");
            }

            // Zero is a valid duration and still sends a guide command.
            if (Duration < 0)
            {
                    throw new ASCOM.InvalidValueException("Pulse Guide Duration was less than 0");
            }

            this.mIsPulseGuiding = true;
            char c = convertDirectionToLetter(Direction);
            // Short pulses use the timed ":Mg" command, with the duration padded to four digits;
            // for example, 250 ms becomes ":Mgn0250". Durations of 10000 ms or more do not fit in
            // four digits, so they use a move followed by a stop.
            if (Duration < 10000)
            {
                String msg = String.Format(CultureInfo.InvariantCulture, ":Mg{0}{1}", c, Duration.ToString("0000"));
                consoleMessage("Command is " + msg);
                SerialComm.CommandBlind(msg);
                mUtilities.WaitForMilliseconds(Duration);
            }
            else
            {
                SerialComm.CommandBlind(":RG"); // Set Guide Rate
                SerialComm.CommandBlind(String.Format(CultureInfo.InvariantCulture, ":M{0}", c)); // Move
                mUtilities.WaitForMilliseconds(Duration);
                // The stop is sent a second time after 250 ms.
                SerialComm.CommandBlind(String.Format(CultureInfo.InvariantCulture, ":Q{0}", c)); // Stop
                mUtilities.WaitForMilliseconds(250);
                SerialComm.CommandBlind(String.Format(CultureInfo.InvariantCulture, ":Q{0}", c)); // Stop
            }
            // The pulse runs synchronously, so IsPulseGuiding is true only while this call is
            // blocked.
            this.mIsPulseGuiding = false;
        }
    }
}
