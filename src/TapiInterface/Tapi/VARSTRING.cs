using System;

namespace TapiInterface.Tapi
{
    /// <summary>
    /// Indirect String (using pointer to memory block)
    /// </summary>
    public class VARSTRING : TapiStruct
    {
        /// <summary>
        /// Size of the buffer
        /// </summary>
        public int dwTotalSize;

        /// <summary>
        /// Size needed
        /// </summary>
        public int dwNeededSize;

        /// <summary>
        /// Size used
        /// </summary>
        public int dwUsedSize;

        /// <summary>
        /// The string lives at dwStringOffset bytes from the start of the block, dwStringSize bytes
        /// long, in dwStringFormat.
        /// </summary>
        public int dwStringFormat;
        public int dwStringSize;
        public int dwStringOffset;

        public VARSTRING(int size)
            : base(size)
        {
            // Set before the call so the receiver knows how much buffer it may fill.
            dwTotalSize = size;
        }

    }
}
