// Stands in for the ASCOM Platform's exceptions: the ones the driver throws, each carrying its message.
namespace ASCOM
{
    using System;

    /// <summary>
    /// These derive straight from Exception with no error number in this stub, unlike the ASCOM
    /// Platform, where they derive from DriverException and carry an HResult.
    /// </summary>
    public class PropertyNotImplementedException : Exception
    {
        public PropertyNotImplementedException(string property, bool accessorSet)
            : base("Property " + property + (accessorSet ? " write" : " read") + " is not implemented in this driver.")
        {
        }
    }

    public class MethodNotImplementedException : Exception
    {
        public MethodNotImplementedException(string method) : base("Method " + method + " is not implemented in this driver.")
        {
        }
    }

    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message)
        {
        }

        public InvalidValueException(string propertyOrMethod, string value, string range)
            : base(propertyOrMethod + " - '" + value + "' is an invalid value. The valid range is: " + range + ".")
        {
        }
    }

    public class ValueNotSetException : Exception
    {
        public ValueNotSetException(string message) : base(message)
        {
        }
    }

    public class InvalidOperationException : Exception
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message)
        {
        }
    }
}
