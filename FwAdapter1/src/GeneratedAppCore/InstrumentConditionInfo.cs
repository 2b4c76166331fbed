namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// Whether a value read from an instrument meets its limits, and what to tell the user when it does not.
    /// </summary>
    public class InstrumentConditionInfo
    {
        /// <summary>
        /// All fields are readonly, so an instance never changes after construction.
        /// </summary>
        private readonly bool mConditionMet;
        private readonly double mMargin;
        private readonly string mMessage;

        /// <param name="conditionMet">Whether the value meets the limits.</param>
        /// <param name="margin">The margin of the value against the limits (the limits' own reckoning).</param>
        /// <param name="message">The text for the user: the value and the limits.</param>
        public InstrumentConditionInfo(bool conditionMet, double margin, string message)
        {
            mConditionMet = conditionMet;
            mMargin = margin;
            mMessage = message;
        }

        public bool ConditionMet
        {
            get { return mConditionMet; }
        }

        /// <summary>
        /// The sign and scale follow the limits' own reckoning; nothing here interprets the value.
        /// </summary>
        public double Margin
        {
            get { return mMargin; }
        }

        public string Message
        {
            get { return mMessage; }
        }
    }
}
