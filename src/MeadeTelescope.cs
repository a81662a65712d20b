/*
 * Implements the base Meade telescope driver over a serial link. Getters send a text query through
 * SerialComm and convert the reply with the ASCOM Util helpers; setters format the value, send it
 * and do not check the reply. Altitude, azimuth, declination and right ascension reads retry empty
 * replies, and right ascension adds a user offset and wraps into 0 to 24 hours. Synchronous slews
 * call their async counterparts, then poll Slewing every 100 ms until the mount reports it has
 * stopped. Many capabilities report false or throw not-implemented; the virtual members are where
 * the Autostar II and GEM subclasses add parking, pulse guiding and alt/az targets.
 */
namespace ASCOM.UniversalMeade
{
    using System;
    using ASCOM;
    using ASCOM.DeviceInterface;
    using ASCOM.Utilities;

    /// <summary>
    /// Members marked virtual are the ones the Autostar II and GEM subclasses replace; the rest are
    /// shared unchanged.
    /// </summary>
    public class MeadeTelescope
    {
        /// <summary>
        /// The initializer sets this, and each subclass constructor overwrites it after base()
        /// runs, so for LX850 the chain ends with "LX850".
        /// </summary>
        private string mDriverName;

        /// <summary>
        /// Util helper used for every angle and time string conversion and for the blocking waits
        /// in slews and pulse guiding.
        /// </summary>
        protected Util mUtilities;

        /// <summary>
        /// The two equatorial target flags stay true until the matching setter has sent its
        /// command; while a flag is true, its target getter throws ValueNotSetException instead of
        /// querying the mount.
        /// </summary>
        private bool mTargetDeclinationNotSet = true;

        private bool mTargetRightAscensionNotSet = true;

        /// <summary>
        /// A subclass Park sets this to true once the mount stops slewing; AbortSlew refuses to run
        /// while it is set.
        /// </summary>
        protected bool mAtPark;

        protected bool mAtHome;

        /// <summary>
        /// Only the subclass overrides of TargetAltitude and TargetAzimuth clear these flags; the
        /// base setters throw instead.
        /// </summary>
        protected bool mTargetAltitudeNotSet = true;

        protected bool mTargetAzimuthNotSet = true;

        /// <summary>
        /// Cached alt/az targets. The subclass getters return them only after the matching flag is
        /// cleared, so these starting values are not read through those getters.
        /// </summary>
        protected double mTargetAltitude = 45.0;

        protected double mTargetAzimuth = 180.0;

        /// <summary>
        /// One AxisRates object per axis, indexed 0 primary, 1 secondary and 2 tertiary, the same
        /// mapping AxisRates(...) uses.
        /// </summary>
        private AxisRates[] m_AxisRates;

        /// <summary>
        /// Offset in seconds of time that is added to each RightAscension reading; the initializer
        /// sets it to zero.
        /// </summary>
        private float mRAAdjust;

        /// <summary>
        /// A subclass PulseGuide sets this before its move command and clears it after the wait, or
        /// after the stop commands for long pulses.
        /// </summary>
        protected bool mIsPulseGuiding;
        public float mRAAjust;

        /// <summary>
        /// Every subclass reaches this constructor through base(); it sets the generic name and the
        /// same fresh state as the named constructor.
        /// </summary>
        public MeadeTelescope()
        {
            this.initialize("Generic Meade Telescope");
        }

        public MeadeTelescope(String name)
        {
            this.initialize(name);
        }

        /// <summary>
        /// Resets all state, so it must run before any other member; both constructors call it. The
        /// AxisRates array is built here, so AxisRates() returns these same three objects on every
        /// call.
        /// </summary>
        protected void initialize(String name)
        {
            this.mDriverName = name;
            this.mUtilities = new Util();
            this.mAtPark = false;
	    this.mAtHome = false;
            this.mRAAdjust = 0;
            this.mTargetDeclinationNotSet = true;
            this.mTargetRightAscensionNotSet = true;
            this.mTargetAltitudeNotSet = true;
            this.mTargetAzimuthNotSet = true;
            this.m_AxisRates = new AxisRates[3];
            this.m_AxisRates[0] = new AxisRates(ASCOM.DeviceInterface.TelescopeAxes.axisPrimary);
            this.m_AxisRates[1] = new AxisRates(ASCOM.DeviceInterface.TelescopeAxes.axisSecondary);
            this.m_AxisRates[2] = new AxisRates(ASCOM.DeviceInterface.TelescopeAxes.axisTertiary);
        }

        /// <summary>
        /// Protected overload that sets the name; the public overload with no argument reads it
        /// back.
        /// </summary>
        protected void driverName(String n)
        {
            this.mDriverName = n;
        }

        public String driverName()
        {
            return this.mDriverName;
        }

        /// <summary>
        /// The value is in seconds of time. RightAscension divides it by 3600 before adding it to
        /// the hours read from the mount, so 36 shifts the result by 0.01 h.
        /// </summary>
        public float raAdjust
        {
            get
            {
                return this.mRAAdjust;
            }

            set
            {
                this.mRAAdjust = value;
                SerialComm.tl.LogMessage("Set mRAAdjust in Meadetelescope to", value.ToString());
            }
        }

        /// <summary>
        /// Sends the stop-all command and does not wait for motion to end. Any exception from the
        /// serial call is replaced by a plain Exception, so callers see only the generic type.
        /// </summary>
        public void AbortSlew()
        {
            if (this.mAtPark)
            {
                throw new Exception("Requested an abort slew when at Park");
            }

            try
            {
                SerialComm.CommandBlind(":Q#"); // Abort any movemnt
            }
            catch (Exception)
            {
                throw new Exception("Slew Abort Failed");
            }
        }

        /// <summary>
        /// Sends a single character with code 6 and classifies the first character of the reply:
        /// 'A' gives alt-az, and every other character gives polar. An empty reply makes mode[0]
        /// throw IndexOutOfRangeException. The GEM subclass overrides this property and uses German
        /// polar as its default.
        /// </summary>
        public virtual ASCOM.DeviceInterface.AlignmentModes AlignmentMode
        {
            get
            {
                char c = Convert.ToChar(6);
                String s = Convert.ToString(c);  // This is the character representation of the ACK character
                string mode = SerialComm.CommandString(s);
                var retVal = ASCOM.DeviceInterface.AlignmentModes.algPolar;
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
                        retVal = ASCOM.DeviceInterface.AlignmentModes.algPolar;
                        break;
                }
                return retVal;
            }
        }

        public double Altitude
	{
            get 
	    {
	        // expect value format is ":GA<sDD*MM#>"
		string val = SerialComm.CommandString(":GA#");
		// Reads up to three times: the first query plus two retries while the reply is empty,
		// since count-- > 0 is true for 2 and 1 and false at 0.
		int count = 2;
		while(val.Length == 0 && count-- > 0)
		{
		    val = SerialComm.CommandString(":GA#");
		}
		if(val.Length > 0)
		{
		    return mUtilities.DMSToDegrees(val);
		}
		// When every read comes back empty, there is no altitude to return.
		throw new ASCOM.InvalidValueException("Altitude is not available");
	    }
            set
	    {
                // Formats whole degrees and minutes with a space between them, so 45.5 gives "45
                // 30". The '+' is added only for non-negative values because the library already
                // puts '-' in front of negatives. The CommandBool reply is not checked.
                string alt = mUtilities.DegreesToDM(value, " ", "", 0);
		if (value >= 0) alt = "+" + alt;
                SerialComm.CommandBool(":Sa" + alt + "#"); 
	    }
        }

        public double ApertureArea
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("ApertureArea", false);
            }
        }

        public double ApertureDiameter
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("ApertureDiameter", false);
            }
        }

        public bool AtHome
        {
            get
            {
                return mAtHome;
            }
        }

        public bool AtPark
        {
            get
            {
                return this.mAtPark;
            }
        }

        /// <summary>
        /// Returns null, not an exception, for an axis value outside the three enum members.
        /// </summary>
        public IAxisRates AxisRates(TelescopeAxes Axis)
        {
            switch (Axis)
            {
                case TelescopeAxes.axisPrimary: return this.m_AxisRates[0];
                case TelescopeAxes.axisSecondary: return this.m_AxisRates[1];
                case TelescopeAxes.axisTertiary: return this.m_AxisRates[2];
                default: return null;
            }
        }

        public double Azimuth
        {
            get
            {
                try
		{
		    string val = SerialComm.CommandString(":GZ#");
		    // Uses the same three-read retry as Altitude; DMSToDegrees turns the degree/minute
		    // reply into decimal degrees.
		    int count = 2;
		    while(val.Length == 0 && count-- > 0)
		    {
		        val = SerialComm.CommandString(":GZ#");
		    }
		    if(val.Length > 0)
		    {
		        return mUtilities.DMSToDegrees(val);
		    }
		    // When every read comes back empty, there is no azimuth to return. That and any
		    // serial or parse failure are rethrown as a plain Exception.
		    throw new ASCOM.InvalidValueException("Azimuth is not available");
		}
		catch (Exception)
		{
		    throw new System.Exception("Azimuth Read failed");
		}
            }
            set
	    {
                // Uses the same degree-minute formatting as the Altitude setter, sent with the
                // azimuth command.
                string azi = mUtilities.DegreesToDM(value, " ", "", 0);
		if (value >= 0) azi = "+" + azi;
                SerialComm.CommandBool(":Sz" + azi + "#"); 
	    }
        }

        public virtual bool CanFindHome
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Each real axis reports false; only an undefined axis value reaches the default branch
        /// and throws InvalidValueException.
        /// </summary>
        public bool CanMoveAxis(TelescopeAxes Axis)
        {
            switch (Axis)
            {
                case TelescopeAxes.axisPrimary: return false;
                case TelescopeAxes.axisSecondary: return false;
                case TelescopeAxes.axisTertiary: return false;
                default: throw new ASCOM.InvalidValueException("CanMoveAxis", Axis.ToString(), "0 to 2");
            }
        }

        /// <summary>
        /// These virtual capability flags are defaults. MeadeAutostarIITelescope overrides CanPark,
        /// CanSetPark and CanPulseGuide to true and fixes CanSlew to true.
        /// </summary>
        public virtual bool CanPark
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanPulseGuide
        {
            get
            {
                return false;
            }
        }

        public bool CanSetDeclinationRate
        {
            get
            {
                return false;
            }
        }

        public bool CanSetGuideRates
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSetPark
        {
            get
            {
                return false;
            }
        }

        public bool CanSetPierSide
        {
            get
            {
                return false;
            }
        }

        public bool CanSetRightAscensionRate
        {
            get
            {
                return false;
            }
        }

        public bool CanSetTracking
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSlew
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSlewAsync
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSlewAltAz
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSlewAltAzAsync
        {
            get
            {
                return false;
            }
        }

        public bool CanSync
        {
            get
            {
                return false;
            }
        }

        public bool CanSyncAltAz
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False here, and Unpark in this class throws.
        /// </summary>
        public virtual bool CanUnpark
        {
            get
            {
                return false;
            }
        }

        public double Declination
        {
            get
            {
		// expect return value format is ":GD<sDD*MM#>" or (sDD*MM'SS#>)
		string val = SerialComm.CommandString(":GD#");
		int count = 2;
		while(val.Length == 0 && count-- > 0)
		{
		    val = SerialComm.CommandString(":GD#");
		}
		// When all three reads come back empty, there is no declination to return.
		if(val.Length == 0)
		{
		    throw new ASCOM.InvalidValueException("Declination is not available");
		}
		return mUtilities.DMSToDegrees(val);
            }
        }

        public double DeclinationRate
        {
            get
            {
                // Not implemented because this is a Track Driver only.
                return 0;
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("DeclinationRate", true);
            }
        }

        public PierSide DestinationSideOfPier(double RightAscension, double Declination)
        {
            throw new ASCOM.MethodNotImplementedException("DestinationSideOfPier");
        }

        public bool DoesRefraction
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("DoesRefraction", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("DoesRefraction", true);
            }
        }

        /// <summary>
        /// Reports local topocentric coordinates, so RightAscension and Declination are passed on
        /// as the mount gives them, with no conversion to another epoch in this class.
        /// </summary>
        public EquatorialCoordinateType EquatorialSystem
        {
            get
            {
                return ASCOM.DeviceInterface.EquatorialCoordinateType.equLocalTopocentric;
            }
        }

        public void FindHome()
        {
            throw new ASCOM.MethodNotImplementedException("FindHome");
        }

        public double FocalLength
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("FocalLength", false);
            }
        }

        public double GuideRateDeclination
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("GuideRateDeclination", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("GuideRateDeclination", true);
            }
        }

        public double GuideRateRightAscension
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("GuideRateRightAscension", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("GuideRateRightAscension", true);
            }
        }

        /// <summary>
        /// PulseGuide blocks for the whole pulse, so a true value can be seen from another thread
        /// while the pulse runs.
        /// </summary>
        public bool IsPulseGuiding
        {
            get
            {
                return this.mIsPulseGuiding;
            }
        }

        public void MoveAxis(ASCOM.DeviceInterface.TelescopeAxes Axis, double Rate)
        {
            throw new ASCOM.MethodNotImplementedException("MoveAxis");
        }

        /// <summary>
        /// These virtual operations throw here; MeadeAutostarIITelescope overrides Park, SetPark
        /// and PulseGuide.
        /// </summary>
        public virtual void Park()
        {
            throw new ASCOM.MethodNotImplementedException("Park");
        }

        public virtual void PulseGuide(GuideDirections Direction, Int32 Duration)
        {
            throw new ASCOM.MethodNotImplementedException("PulseGuide");
        }

        public double RightAscension
        {
            get
            {
                // expect return value format is HH:MM:SS#
		string val = SerialComm.CommandString(":GR#");
		int count = 2;
		while(val.Length == 0 && count-- > 0)
		{
		    val = SerialComm.CommandString(":GR#");
		}
		if(val.Length == 0)
		{
		    // When all three reads come back empty, there is no right ascension to return.
		    throw new ASCOM.InvalidValueException("Right Ascension is not available");
		}
                // The logged values repeat the conversion below and do not change the result.
                SerialComm.tl.LogMessage("Read RA", val);
                SerialComm.tl.LogMessage("adjust", this.mRAAdjust.ToString());
                SerialComm.tl.LogMessage("Adjusted RA", (mUtilities.HMSToHours(val) + this.mRAAdjust / 3600.0).ToString());
                // Example: a reply of 23:59:30 is 23.99167 h; with raAdjust at 60 the sum is
                // 24.00833, which the wrap brings to 0.00833. A negative offset on a reading near
                // 00:00:00 wraps up by 24 instead.
                double RA = mUtilities.HMSToHours(val) + this.mRAAdjust / 3600.0;
                // apply modulus to wrap around RA values less than 0 and > 23.99995833 with little rounding error
                if (RA < 0) RA += 24;
                if (RA >=24) RA -= 24;
                return RA;
            }
        }

        public double RightAscensionRate
        {
            get
            {
                // Not implemented because this is a Track Driver only.
                return 0;
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("RightAscensionRate", true);
            }
        }

        public virtual void SetPark()
        {
            throw new ASCOM.MethodNotImplementedException("SetPark");
        }

        public virtual ASCOM.DeviceInterface.PierSide SideOfPier
        {
            get
            {
                return ASCOM.DeviceInterface.PierSide.pierUnknown;
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("SideOfPier", true);
            }
        }

        /// <summary>
        /// Sends a single query with no retry or empty-reply check, and passes the reply straight
        /// to HMSToHours. SideOfPier in the GEM subclass subtracts RightAscension from this value
        /// to get the hour angle.
        /// </summary>
        public double SiderealTime
        {
            get
            {
                // expect return value format is HH:MM:SS#
                return mUtilities.HMSToHours(SerialComm.CommandString(":GS#"));
            }
        }

        public double SiteElevation
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("SiteElevation", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("SiteElevation", true);
            }
        }

        public double SiteLatitude
        {
            // expect value format is ":Gt<sDD*MM#>"
            get
            {
                // Unlike the position reads, the site queries are sent once, and an empty reply
                // throws at once.
                double latitude = 0;
                String site = SerialComm.CommandString(":Gt#");
                if (site.Length > 0)
                {
                    latitude = mUtilities.DMSToDegrees(site);
                }
                else
                {
                    throw new ASCOM.InvalidValueException("Site Latitude is not available");
                }
                return latitude;
            }
            set
            {
                if (value < -90.0 || value > 90.0)
                {
                    throw new ASCOM.InvalidValueException("Site Latitude out of range");
                }
                // Uses the same degree-minute format as the Altitude setter, so -33.75 gives "-33
                // 45".
                string lat = mUtilities.DegreesToDM(value, " ", "", 0);
		if (value >= 0) lat = "+" + lat;
                SerialComm.CommandBool(":St" + lat + "#");
            }
        }

        public double SiteLongitude
        {
            // expect value format is ":Gg<sDDD*MM#>"
            get
            {
                double longitude = 0;
                String site = SerialComm.CommandString(":Gg#");
                if (site.Length > 0)
                {
		    // The mount's longitude sign is the reverse of the one this property returns, so the
		    // first character is flipped before parsing. "+075*00" becomes "-075*00" and reads as
		    // -75, and an unsigned "075*00" also becomes negative. Any other first character is
		    // passed on unchanged.
		    if (site[0] == '+')  // reverse the sign
		    {
                        site = '-' + site.Substring(1);
		    }
		    else if (site[0] == '-')   // reverse the sign
		    {
                        site = '+' + site.Substring(1);
		    }
		    else if ((site[0] >= '0') && (site[0] <= '9')) // Reverse the sign for eastern longitudes
		    {
                        site = '-' + site;  // insert the '-'
		    }
                    longitude = mUtilities.DMSToDegrees(site);
                }
                else
                {
                    throw new ASCOM.InvalidValueException("Site Longitude is not available");
                }
                return longitude;
            }
            set
            {
                if (value < -180.0 || value > 180.0)
                {
                    throw new ASCOM.InvalidValueException("Site Longitude out of range");
                }
                // The value is negated before formatting so the mount gets its own sign. The '+'
                // test then uses the negated value, so 75 is sent as "-75 00" and -75 as "+75 00".
                value = -value;  // Reverse the sign
                string lon = mUtilities.DegreesToDM(value, " ", "", 0);
		if (value >= 0) lon = "+" + lon;
                SerialComm.CommandBool(":Sg" + lon + "#");
            }
        }

        public short SlewSettleTime
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("SlewSettleTime", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("SlewSettleTime", true);
            }
        }

        /// <summary>
        /// Starts the slew through SlewToAltAzAsync, then waits one second before polling Slewing
        /// every 100 ms.
        /// </summary>
        public void SlewToAltAz(double Azimuth, double Altitude)
        {
            // This call sits outside the try, so its exceptions reach the caller unchanged; only
            // failures while waiting or polling become InvalidOperationException. In this class
            // the TargetAzimuth setter throws, and in MeadeAutostarIITelescope
            // SlewToTargetAzAltAsync throws, so neither class reaches the wait.
            SlewToAltAzAsync(Azimuth, Altitude);
            SerialComm.tl.LogMessage("MeadeTelescope AltAzSlew", "synchronous slew started");
            try
            {
                // any delay should start before the return from the original move command
                SerialComm.tl.LogMessage("MeadeTelescope AltAzSlew", "Verify movement is complete");
                mUtilities.WaitForMilliseconds(1000);
                while (this.Slewing)
                {
                    SerialComm.tl.LogMessage("MeadeTelescope AltAzSlew", "Wait another 100ms then verify movement is complete");
                    mUtilities.WaitForMilliseconds(100);
                }
                SerialComm.tl.LogMessage("MeadeTelescope AltAzSlew", "Slew Completed");
            }
            catch (Exception)
            {
                throw new ASCOM.InvalidOperationException("AltAzSlew failed");
            }
        }

        public void SlewToAltAzAsync(double Azimuth, double Altitude)
        {
            // With the Autostar II setters, the azimuth target is sent before the altitude is
            // range-checked, so an out-of-range altitude still leaves the new azimuth on the
            // mount.
            TargetAzimuth = Azimuth;
            TargetAltitude = Altitude;
            SlewToTargetAzAltAsync();
        }

        public void SlewToCoordinates(double RightAscension, double Declination)
        {
            SerialComm.tl.LogMessage("SlewToCoordinayrd RA then Dec","Slew started");
            // Unlike SlewToAltAz, this has no one-second delay: Slewing is polled right after the
            // slew command returns. Errors from the async call propagate unchanged, and only
            // polling failures become InvalidOperationException.
            SlewToCoordinatesAsync(RightAscension, Declination);
            // any delay should start before the return from the original move command
            SerialComm.tl.LogMessage("MeadeTelescope Slew", "Slew started");
            try
            {
                while (this.Slewing)
                {
                    // Wait a bit then verify movement is complete
                    mUtilities.WaitForMilliseconds(100);
                }
                SerialComm.tl.LogMessage("MeadeTelescope", "Slew Completed");
            }
            catch (Exception)
            {
                throw new ASCOM.InvalidOperationException("Slew failed");
            }
        }

        public void SlewToCoordinatesAsync(double RightAscension, double Declination)
        {
            SerialComm.tl.LogMessage("RA ", "Slew to star");
            // The RA target is sent before the declination is checked. If the declination is out
            // of range, the new RA is already on the mount and no slew starts.
            TargetRightAscension = RightAscension;
            TargetDeclination = Declination;
            SlewToTargetAsync();
        }

        public void SlewToTarget()
        {
            // Starts with whatever targets were last sent, and does not check the target flags
            // first.
            SlewToTargetAsync();
            try
            {
                while (this.Slewing)
                {
                    // Wait a bit then verify movement is complete
                    mUtilities.WaitForMilliseconds(100);
                }
            }
            catch (Exception)
            {
                throw new ASCOM.InvalidOperationException("Slew failed");
            }
        }

        public virtual void SlewToTargetAsync()
        {
            // :MS# response is a char 
            char c = Convert.ToChar(SerialComm.CommandByte(":MS#"));
            if (c != '0')
            {
                throw new ASCOM.InvalidOperationException(SerialComm.readString());
            }
        }

        public virtual void SlewToTargetAzAlt()
        {
            throw new ASCOM.MethodNotImplementedException("SlewToTargetAzAlt");
        }

        public virtual void SlewToTargetAzAltAsync()
        {
            throw new ASCOM.MethodNotImplementedException("SlewToTargetAzAltAsync");
        }

 
        public bool Slewing
        {
            get
            {
                // Any non-empty reply counts as moving and an empty one as stopped. Each wait loop
                // in this class, and Park in the Autostar II subclass, ends only when this returns
                // false or throws.
                String val = SerialComm.CommandString(":D#");
                if (val.Length > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public void SyncToAltAz(double Azimuth, double Altitude)
        {
            throw new ASCOM.MethodNotImplementedException("SyncToAltAz");
        }

        public void SyncToCoordinates(double RightAscension, double Declination)
        {
            throw new ASCOM.MethodNotImplementedException("SyncToCoordinates");
        }

        public void SyncToTarget()
        {
            throw new ASCOM.MethodNotImplementedException("SyncToTarget");
        }

        public virtual double TargetAltitude
        {
            get
            {
                throw new ASCOM.ValueNotSetException("Target Altitude cannot be provided with this telescope");
            }
            set
            {
                throw new ASCOM.ValueNotSetException("Target Altitude cannot be set with this telescope");
            }
        }

        public virtual double TargetAzimuth
        {
            get
            {
                throw new ASCOM.ValueNotSetException("Target Azimuth cannot be provided with this telescope");
            }
            set
            {
                throw new ASCOM.ValueNotSetException("Target Azimuth cannot be set with this telescope");
            }
        }

        public double TargetDeclination
        {
            get
            {
                // The flag only gates the read. The value returned is queried from the mount with
                // :Gd#, not a cached copy of what was set.
                if (mTargetDeclinationNotSet) 
                    throw new ASCOM.ValueNotSetException("Target Declination was not set before a Target Declination read");

		// return queried target info
		string val = SerialComm.CommandString(":Gd#");
		if(val.Length > 0)
		{
		    return mUtilities.DMSToDegrees(val);
		}
		throw new ASCOM.InvalidValueException("Target Declination is not available");
            }
            set
            {
                try
                {
                    if (value < -90.0 || value > 90.0)
                    {
                        throw new ASCOM.InvalidValueException("Target Declination out of range");
                    }
                    // Writes degrees, minutes and seconds with a space after degrees and a colon
                    // after minutes, so 12.5 becomes "+12 30:00" once the sign is added.
                    string dec = mUtilities.DegreesToDMS(value, " ", ":", "", 0);
		    if (value >= 0) dec = "+" + dec;
		    SerialComm.CommandBool(":Sd" + dec + "#");   // ignore and hope for the best.
                    // Cleared once the command is sent, and its reply is not checked. An
                    // out-of-range value throws before anything is sent, so the flag keeps its old
                    // state.
                    mTargetDeclinationNotSet = false;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public double TargetRightAscension
        {
            get
            {
                if (mTargetRightAscensionNotSet) 
                    throw new ASCOM.ValueNotSetException("Target Right Ascension was not set before a Target Right Ascension read");
		// return queried target info
		string val = SerialComm.CommandString(":Gr#");
		if(val.Length > 0)
		{
		    // Converted with HMSToHours, without the raAdjust offset that RightAscension adds.
		    return mUtilities.HMSToHours(val);
		}
		throw new ASCOM.InvalidValueException("Target Right Ascension is not available");
            }
	    set
            {
		try
                {
                    // Both ends are accepted, so 24.0 passes this check.
                    if (value < 0.0 || value > 24.0)
                    {
                        throw new ASCOM.InvalidValueException("Target Right Ascension out of range");
                    }
		    // The flag is set once the command is sent (its reply is not checked), so a failure in
		    // the serial call leaves it unset.
                    string ra = mUtilities.HoursToHMS(value,":",":","",0);  // HH:MM:SS
                    // HoursToHMS gives two-digit fields joined by colons, so 5.5 hours is sent as
                    // :Sr05:30:00#.
                    SerialComm.CommandBool(":Sr" + ra + "#");
		    mTargetRightAscensionNotSet = false;
		}
	        catch (Exception ex)
                {
                    throw ex;
                }
    	    }
        }

	public string Test(string catalog, string number)
	{
	    		// Selects a catalog with :Ls. Only an exact reply of "1" goes on to select the
	    		// object number and read the target right ascension string, which is returned raw,
	    		// not converted to hours. The reply to the object selection is not checked.
	    		string retVal = SerialComm.CommandString(":Ls" + catalog + "#");
			SerialComm.tl.LogMessage("catalog select return", retVal);
	    		if (retVal == "1" ) 
			{
				SerialComm.CommandString(":LS" + number + "#");
				retVal = SerialComm.CommandString(":Gr#");  // Test command.
			}
			else retVal = "Catalog not valid";
	    SerialComm.tl.LogMessage("RA return is ==>", retVal);
	    return retVal;
	}

        public bool Tracking
        {
            get
            {
                // Always reports true, and the setter throws, so tracking cannot be switched
                // through this driver.
                return true;
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("Tracking", true);
            }
        }

        public DriveRates TrackingRate
        {
            get
            {
                throw new ASCOM.PropertyNotImplementedException("TrackingRate", false);
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("TrackingRate", true);
            }
        }

        public ITrackingRates TrackingRates
        {
            get
            {
                // A new TrackingRates collection is built on every read.
                ITrackingRates tRates = new TrackingRates();

                ASCOM.DeviceInterface.DriveRates driveRate;
		foreach(object d in tRates) {
		    driveRate = (ASCOM.DeviceInterface.DriveRates)d;
                }

	        return tRates;
            }
        }

        public DateTime UTCDate
        {
            get
            {
                // Taken from the computer's clock, not queried from the mount.
                return System.DateTime.UtcNow;
            }
            set
            {
                throw new ASCOM.PropertyNotImplementedException("UTCDate", true);
            }
	}

        public virtual void Unpark()
        {
	    // This requires the telescope to be power cycled after it is parked.
	    throw new ASCOM.MethodNotImplementedException("Unpark - You need to power cycle the telescope to unpark <<<<<<");
        }

        /// <summary>
        /// Returns the lower-case direction letters that the Autostar II PulseGuide uses to build
        /// its move and stop commands. The GEM subclass overrides this to swap letters by pier
        /// side. The final return covers any value outside the four enum members.
        /// </summary>
        protected virtual char convertDirectionToLetter(GuideDirections Direction)
        {
            switch (Direction)
            {
                case GuideDirections.guideNorth: return 'n';
                case GuideDirections.guideSouth: return 's';
                case GuideDirections.guideEast: return 'e';
                case GuideDirections.guideWest: return 'w';
            }
            return 'n';
        }
    }
}
