// A stand-in for Crestron's SDK (Crestron.DeviceDrivers.EntityModel.Data): a value the host and a driver exchange.
namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>A text or a number.</summary>
    public struct DriverEntityValue
    {
        public DriverEntityValue(string text)
        {
            Text = text ?? string.Empty;
            Number = null;
        }

        public DriverEntityValue(long number)
        {
            Text = number.ToString();
            Number = number;
        }

        public string Text { get; }

        /// <summary>The number, where the value is one.</summary>
        public long? Number { get; }

        public override string ToString()
        {
            return Text ?? string.Empty;
        }
    }
}
