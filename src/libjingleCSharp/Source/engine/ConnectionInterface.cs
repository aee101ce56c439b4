/*
 * Abstract contract that a host application implements to give the engine relay and STUN
 * endpoints, a device serial string, status and photo-hash text, error reporting and a hand-off
 * for video frame buffers. It also exposes public flags and buffers that callers read and write
 * directly, and g_mainApp is a static slot that holds one shared instance.
 */
using System;

namespace libjingleCSharp.Source.engine
{
    public abstract class ConnectionInterface
    {
        public static ConnectionInterface g_mainApp;

        public char m_videoBufferSentVideo;
        public int m_videoBufferSentHt;
        public int m_videoBufferSentWid;

        /// <summary>
        /// Three parallel arrays, each with room for five entries.
        /// </summary>
        public char[] mBuf = new char[5];
        public int[] mBufHt = new int[5];
        public int[] mBufWid = new int[5];

        public bool h264Enabled = false;
        public object m_drawMyVideoCrit_;
        public char m_spsPpsData352x288;
        public char m_spsPpsData176x144;
        public bool m_useFrameRate = false;
        public bool m_hideMe = false;
        public bool m_useFrontCam = false;
        public bool m_drawRecFlip = false;
        public string m_licenseServer;

        public object crit_;

        public int index;
        public int front;
        public int rear;

        public enum VideoType
        {
            VIDEO_SENT,
            VIDEO_RECEIVED
        };

        /// <summary>
        /// Returns the h264Enabled field, which starts as false.
        /// </summary>
        public bool IsH264Enabled()
        {
            return h264Enabled;
        }

        public abstract System.IntPtr GetCommandWindow();

        public abstract void SetSentVideoBufferForUI(char buf, int bufWid, int bufHt);

        public abstract void EnsureLandscape();

        public abstract string GetRelayIP();

        public abstract string GetStunIP();

        public abstract int GetRelayPort();

        public abstract int GetStunPort();

        public abstract void GraphError(long hr, int errorCode);

        public abstract string GetSerialNumberFromKernelIoControl();

        public abstract string GetDefaultStatus(int status);

        public abstract string GetPhotoHash(string hash);

        public abstract int putq(char inBuff, int bufWid, int bufHt);

        public abstract void getq(char buf, int bufWid, int bufHt);

        public abstract void SendFpsAndReceivedFps(int sentFps, int recvFps);
    }
}
