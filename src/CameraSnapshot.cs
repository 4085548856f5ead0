/*
 * Command-line tool that either lists DirectShow video input devices or grabs one frame from a
 * chosen camera and saves it as a JPEG in the temp folder. Main checks the arguments, starts the
 * device and blocks on an AutoResetEvent. The NewFrame handler stores a copy of the first frame in
 * a static field and signals the event. Main then mirrors the image, saves it, stops the device
 * and disposes the bitmap.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using AForge.Video;
using AForge.Video.DirectShow;

class CameraSnapshot {
    /// <summary>
    /// Set by the frame handler on the capture thread; Main reads it only after the event is
    /// signalled.
    /// </summary>
    static Bitmap capturedImage;
    static AutoResetEvent captureComplete = new AutoResetEvent(false);

    static void Main(string[] args) {
        
        FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
        if (args.Length > 0 && args[0]=="-devices") {
            if (videoDevices.Count == 0) {
                Console.WriteLine("No video devices found.");
                return;
            }

            Console.WriteLine("Available video devices:\n");
            for (int i = 0; i < videoDevices.Count; i++) {
                Console.WriteLine($"[{i + 1}] {videoDevices[i].Name}");
                Console.WriteLine($"    MonikerString: {videoDevices[i].MonikerString}");
            }
            return;
        }
        if (args.Length == 0) {
            Console.WriteLine("Usage:");
            Console.WriteLine("  snapshot.exe -devices       # list camera devices");
            Console.WriteLine("  snapshot.exe <camera index> # take snapshot from camera (1-based index)");
            Console.WriteLine("\nExample:");
            Console.WriteLine("  snapshot.exe 1");
            return;
        }

        // Parse camera index
        
        Int32 cameraIndex;
        // The index is 1-based, so "0", negatives and non-numbers are rejected.
        if (!Int32.TryParse(args[0], out cameraIndex) || cameraIndex < 1) {
            Console.WriteLine("Invalid camera index. Must be 1 or higher.");
            return;
        }

        if (videoDevices.Count == 0) {
            Console.WriteLine("No video devices found.");
            return;
        }

        if (cameraIndex > videoDevices.Count) {
            Console.WriteLine($"Only {videoDevices.Count} device(s) found. You requested: {cameraIndex}");
            return;
        }

        // Converts the 1-based argument to the collection position, so "1" selects
        // videoDevices[0].
        var device = new VideoCaptureDevice(videoDevices[cameraIndex - 1].MonikerString);

        device.NewFrame += Device_NewFrame;
        device.Start();

        // Waits at most 5000 ms for the first frame; on timeout nothing is saved.
        if (captureComplete.WaitOne(5000)) {
            string tempDir = Path.GetTempPath();
            string filePath = Path.Combine(tempDir, $"snapshot_{DateTime.Now:yyyyMMdd_HHmmss_fff}.jpg");
            // Flips horizontally before saving.
            capturedImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
            capturedImage.Save(filePath, ImageFormat.Jpeg);
            Console.WriteLine($"Snapshot saved to: {filePath}");
        }
        else {
            Console.WriteLine("Failed to capture frame.");
        }

        // Stops the capture thread before the bitmap is disposed.
        if (device.IsRunning) {
            device.SignalToStop();
            device.WaitForStop();
        }

        capturedImage?.Dispose();
    }

    static void Device_NewFrame(object sender, NewFrameEventArgs e) {
        // Only the first frame is kept; later frames are ignored.
        if (capturedImage == null) {
            // Clones the frame so the copy outlives this event call.
            capturedImage = (Bitmap)e.Frame.Clone();
            captureComplete.Set();
        }
    }
    
}
