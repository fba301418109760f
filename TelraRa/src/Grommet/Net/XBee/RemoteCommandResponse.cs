namespace Grommet.Net.XBee
{
    using System;

    /// <summary>
    /// Remote Command Response frames (API Type 0x97) are frames sent out the UART 
    /// in response to an explicit addressed node Remote Command Request frame.
    /// </summary>
    public class RemoteCommandResponse : ApiFrame
    {
        /// <summary>
        /// Wraps an already parsed frame by sharing its payload and callback, so no bytes are
        /// copied or parsed again here.
        /// </summary>
        public RemoteCommandResponse(ApiFrame frame)
        {
            FrameData = frame.FrameData;
            Callback = frame.Callback;
        }

        /// <summary>
        /// This field indicates the status of the Remote Command Request.
        /// </summary>
        /// <remarks>Definition of API Type 97: Remote AT Command Response</remarks>
        public RemoteCommandStatus RemoteCommandStatus
        {
            get
            {
                // The status byte sits at offset 14 of the frame data; a shorter frame makes this
                // indexer throw.
                return (RemoteCommandStatus)FrameData[14];
            }
        }
    }
}
