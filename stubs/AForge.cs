// Stand-in for AForge.Video, AForge.Video.DirectShow and the camera, which no registry serves and these machines lack.
// Each file in the folder named by SNAPSHOT_CAMERAS is one camera, in order of file name; its frames are that image.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace AForge.Video {
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }
}

namespace AForge.Video.DirectShow {
    public static class FilterCategory {
        public static readonly Guid VideoInputDevice = Guid.Empty;
    }

    public class FilterInfo {
        public FilterInfo(string path) { Name = Path.GetFileNameWithoutExtension(path); MonikerString = path; }
        public string Name { get; }
        public string MonikerString { get; }
    }

    // The category is ignored: every camera is a video input device.
    public class FilterInfoCollection : List<FilterInfo> {
        public FilterInfoCollection(Guid category) {
            string dir = Environment.GetEnvironmentVariable("SNAPSHOT_CAMERAS");
            if (!Directory.Exists(dir)) return;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files) Add(new FilterInfo(file));
        }
    }

    public class VideoCaptureDevice {
        readonly string path;
        Thread thread;
        volatile bool stopping;

        public VideoCaptureDevice(string monikerString) { path = monikerString; }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning => thread != null && thread.IsAlive;

        public void Start() {
            stopping = false;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void SignalToStop() { stopping = true; }

        public void WaitForStop() { thread?.Join(); }

        // Sends the image again and again until stopped; each frame is disposed once the handlers return.
        // A file that is not a readable image sends no frames.
        void Run() {
            while (!stopping) {
                Bitmap frame;
                try { frame = new Bitmap(path); } catch (ArgumentException) { return; }
                using (frame) NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                Thread.Sleep(40);
            }
        }
    }
}
