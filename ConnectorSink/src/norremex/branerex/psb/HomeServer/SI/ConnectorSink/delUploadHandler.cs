using System;

namespace norremex.branerex.psb.HomeServer.SI.ConnectorSink
{
    /// <summary>
    /// Delegate for Upload Handler.
    /// </summary>
    public delegate void delUploadHandler(int nUploadPercentage);
}
