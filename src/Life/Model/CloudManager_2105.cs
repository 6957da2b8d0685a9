/*
 * Event arguments for finished cloud downloads and uploads: a success flag, an opaque State object
 * and, for downloads, the received bytes.
 */
using System;
using Common;
using Common.Factory;
using Common.Utility;
using Common.Web;
using Ionic.Zip;

namespace Life.Model
{
    public class CloudDownloadEventArgs : EventArgs
    {
        public bool Success;
        public object State;
        public byte[] Bytes;
    }

    public class CloudUploadEventArgs : EventArgs
    {
        public bool Success;
        public object State;
    }
}
