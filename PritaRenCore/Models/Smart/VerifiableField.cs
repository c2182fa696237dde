namespace PritaRen.Core.Models.Smart
{
    /// <summary>
    /// A reading, not valid until a packet has carried it.
    /// </summary>
    public class VerifiableField<T>
    {
        public bool IsValid { get; private set; }

        public T Value { get; private set; }

        internal void Set(T value)
        {
            Value = value;
            IsValid = true;
        }

        /// <summary>
        /// The reading is no longer reported; Value keeps the last one.
        /// </summary>
        internal void Invalidate()
        {
            IsValid = false;
        }
    }
}
