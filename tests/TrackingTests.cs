/*
 * Runs the SDK's Generator on pose files chosen through environment variables and checks what its
 * event handlers receive. Initialize sets DALTETOR_POSE_FILE and DALTETOR_CAMERA, clears the
 * synchronization context and initializes the single GeneratorSingleton instance. Each test then
 * subscribes handlers, calls Start and polls with Wait until the frames it needs have arrived; in
 * finally it unsubscribes and calls Shutdown, so the next test can initialize again. Handlers run
 * on the generator's threads, so every collected list is read and written under its lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DalteTor.Net;
using DalteTor.Net.AllFrames;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.ColorImage;
using DalteTor.Net.Exceptions;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using Xunit;

// The SDK on the tracking engine stand-in (stubs/tracking), driven by the pose files in tests/data.
// The Generator is one per process, so these run in the serial Engine collection.
[Collection("Engine")]
public class TrackingTests
{
	/// <summary>
	/// Bounds every Wait, so a generator that stops sending frames fails the test instead of
	/// hanging it.
	/// </summary>
	private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

	/// <summary>
	/// Pose files are in data beside this source file, which is found through CallerFilePath.
	/// </summary>
	private static string PoseFile(string name, [CallerFilePath] string source = "")
	{
		return Path.Combine(Path.GetDirectoryName(source), "data", name);
	}

	// Handlers are called on the generator's thread, not posted to the test runner's context.
	private static Generator Initialize(string poseFile, string camera = null)
	{
		SynchronizationContext.SetSynchronizationContext(null);
		// A null name clears the variable, so a run that only tests the camera does not get an
		// earlier test's pose file.
		Environment.SetEnvironmentVariable("DALTETOR_POSE_FILE", poseFile == null ? null : PoseFile(poseFile));
		Environment.SetEnvironmentVariable("DALTETOR_CAMERA", camera);
		var generator = GeneratorSingleton.Instance;
		// Initialize runs after both variables are set, because they choose this run's poses and
		// camera.
		generator.Initialize(PlatformType.Windows);
		return generator;
	}

	private static void Wait(Func<bool> done)
	{
		var deadline = DateTime.UtcNow + Timeout;
		// Polls every 20 ms; the assert fails the test once the deadline has passed.
		while (!done())
		{
			Assert.True(DateTime.UtcNow < deadline, "timed out");
			Thread.Sleep(20);
		}
	}

	/// <summary>
	/// One received data frame: its number, the first skeleton's state and clipped edges, and a
	/// copy of that skeleton.
	/// </summary>
	private class Seen
	{
		public long Frame;
		public TrackingState State;
		public FrameEdges Edges;
		public Skeleton Skeleton;
	}

	private static EventHandler<DataFrameReadyEventArgs> Collect(List<Seen> seen)
	{
		return (sender, e) =>
		{
			// Only copied values are kept, because the frame is disposed when the handler ends;
			// the Skeleton copy keeps its joints when the stream refills its own.
			using (var frame = e.OpenFrame() as DataFrame)
			{
				var skeleton = frame.Skeletons[0];
				// The lock keeps this Add from running while Snapshot copies the list on the test
				// thread.
				lock (seen)
				{
					seen.Add(new Seen { Frame = frame.FrameKey.FrameNumberKey, State = skeleton.TrackingState, Edges = skeleton.ClippedEdges, Skeleton = new Skeleton(skeleton) });
				}
			}
		};
	}

	private static Seen[] Snapshot(List<Seen> seen)
	{
		lock (seen)
		{
			// Copies under the lock so LINQ on the test thread never enumerates while a handler
			// adds.
			return seen.ToArray();
		}
	}

	[Fact]
	public void DataFramesFollowThePoseFileThroughStopResetAndShutdown()
	{
		var seen = new List<Seen>();
		var handler = Collect(seen);
		var generator = Initialize("tracking_calibration.txt");
		try
		{
			generator.DataFrameReady += handler;
			generator.Start();
			// The last line is held: tracked, with the right arm up.
			Wait(() => Snapshot(seen).Any(s => s.State == TrackingState.Tracked && s.Edges == FrameEdges.None));
			var frames = Snapshot(seen);
			var states = frames.Select(s => s.State).Distinct().ToArray();
			// Distinct keeps the order of first appearances, so the states must first appear as
			// Initializing, then Calibrating, then Tracked, with no others.
			Assert.Equal(new[] { TrackingState.Initializing, TrackingState.Calibrating, TrackingState.Tracked }, states);
			// A frame clipped at the far edge is still Tracked, with proximity 4.
			var far = frames.First(s => s.Edges == FrameEdges.Far);
			Assert.Equal(TrackingState.Tracked, far.State);
			Assert.Equal(4f, far.Skeleton.Proximity.SkeletonProximity, 3);
			var up = frames.Last().Skeleton;
			Assert.Equal(0.66f, up.Joints[JointType.ElbowRight].skeletonPoint.ImgCoordNormHorizontal, 3);
			Assert.Equal(0.25f, up.Joints[JointType.ElbowRight].skeletonPoint.ImgCoordNormVertical, 3);
			Assert.Equal(2.5f, up.Proximity.SkeletonProximity, 3);
			// The stream reads the latest record, which may already be the one a later signal announces.
			Assert.True(frames.Zip(frames.Skip(1), (a, b) => a.Frame <= b.Frame).All(x => x));

			// Reset plays the calibration again; frame numbers go on growing.
			int before = Snapshot(seen).Length;
			// Reset restarts the calibration while the generator keeps running; only frames after
			// before are searched.
			generator.Reset();
			Wait(() => Snapshot(seen).Skip(before).Any(s => s.State == TrackingState.Initializing));
			Assert.True(Snapshot(seen).Skip(before).First(s => s.State == TrackingState.Initializing).Frame > frames.Last().Frame);

			// After Stop, 200 ms let any frame already in flight arrive; the count must then not
			// change over another 300 ms.
			generator.Stop();
			Thread.Sleep(200);
			int stopped = Snapshot(seen).Length;
			Thread.Sleep(300);
			Assert.Equal(stopped, Snapshot(seen).Length);
		}
		finally
		{
			generator.DataFrameReady -= handler;
			// Shutdown in finally runs even when an assert fails, so the singleton can be
			// initialized again, and IsInitialized must then be false.
			generator.Shutdown();
		}
		Assert.False(generator.IsInitialized);
	}

	[Fact]
	public void ColorFramesCarryThePictureAndAllFramesReadyFires()
	{
		// Items hold the frame number, width, height, bits per pixel, a copy of the pixels, the
		// warnings and PixelDataLength.
		var images = new List<Tuple<long, int, int, int, byte[], ImageWarnings, int>>();
		int allFrames = 0;
		EventHandler<ColorImageFrameReadyEventArgs> onColor = (sender, e) =>
		{
			using (var frame = e.OpenFrame() as ColorImageFrame)
			{
				lock (images)
				{
					// The pixels are cloned because the frame is disposed when the handler
					// returns.
					images.Add(Tuple.Create(frame.FrameKey.FrameNumberKey, frame.Width, frame.Height, frame.BitsPerPixel, (byte[])frame.ColorImage.Image.Clone(), frame.Warnings, frame.PixelDataLength));
				}
			}
		};
		// Interlocked because the handler runs on a generator thread; Volatile.Read on the test
		// thread pairs with it.
		EventHandler<AllFramesReadyEventArgs> onAll = (sender, e) => Interlocked.Increment(ref allFrames);
		var generator = Initialize("tracking_calibration.txt");
		try
		{
			generator.ColorImageFrameReady += onColor;
			generator.AllFramesReady += onAll;
			generator.Start();
			// The low-light lines of the pose file show as a warning.
			Wait(() => { lock (images) { return images.Any(i => i.Item6.HasFlag(ImageWarnings.LightLow)); } });
			Assert.True(Volatile.Read(ref allFrames) > 0);
			lock (images)
			{
				var first = images[0];
				Assert.Equal(640, first.Item2);
				Assert.Equal(480, first.Item3);
				Assert.Equal(24, first.Item4);
				// 24 bits is 3 bytes a pixel: 640 × 480 × 3 = 921,600 bytes, which must equal
				// PixelDataLength.
				Assert.Equal(640 * 480 * 3, first.Item5.Length);
				Assert.Equal(first.Item5.Length, first.Item7);
				// The head joint (0.5, 0.22) is drawn white on the shaded background.
				byte[] pixels = images.Last().Item5;
				// Row 0.22 × 480 = 105.6, truncated to 105, and column 320, at 3 bytes a pixel:
				// (105 × 640 + 320) × 3 = 202,560.
				int head = ((int)(0.22 * 480) * 640 + 320) * 3;
				Assert.Equal(new byte[] { 255, 255, 255 }, pixels.Skip(head).Take(3).ToArray());
				// The first pixel has the background colour.
				Assert.Equal(new byte[] { 40, 60, 90 }, pixels.Take(3).ToArray());
				// The first image carries no warning; the low-light lines of the pose file come
				// later.
				Assert.Equal(ImageWarnings.None, first.Item6);
				// The stream reads the engine's last picture, which may already be the one a later signal announces.
				Assert.True(images.Zip(images.Skip(1), (a, b) => a.Item1 <= b.Item1).All(x => x));
			}
			// The colour stream still has its own handler, so it goes on after the all-frames one leaves.
			generator.AllFramesReady -= onAll;
			int count;
			lock (images) { count = images.Count; }
			// One more image after onAll has gone shows that the colour stream is still
			// delivering.
			Wait(() => { lock (images) { return images.Count > count; } });
		}
		finally
		{
			// Removing onAll again does nothing if it was already removed.
			generator.AllFramesReady -= onAll;
			generator.ColorImageFrameReady -= onColor;
			generator.Shutdown();
		}
	}

	// The engine's warning codes fold into the image and stream flag sets; saturation sets none.
	[Fact]
	public void EngineWarningsFoldIntoImageAndStreamWarnings()
	{
		var warnings = new List<ImageWarnings>();
		EventHandler<ColorImageFrameReadyEventArgs> onColor = (sender, e) =>
		{
			using (var frame = e.OpenFrame() as ColorImageFrame)
			{
				lock (warnings)
				{
					warnings.Add(frame.Warnings);
				}
			}
		};
		var generator = Initialize("tracking_warnings.txt");
		try
		{
			generator.ColorImageFrameReady += onColor;
			generator.Start();
			Wait(() => { lock (warnings) { return warnings.Count > 0; } });
			ImageWarnings image;
			ImageStreamWarnings stream;
			// GetImageWarnings folds the engine's current codes into the two flag sets; the image
			// set must equal the warnings on the latest colour frame.
			ImageWarningsParser.GetImageWarnings(out image, out stream);
			Assert.Equal(ImageWarnings.LightLow | ImageWarnings.TooManyPeople | ImageWarnings.StrongBacklighting, image);
			Assert.Equal(ImageStreamWarnings.EnvironmentChanged | ImageStreamWarnings.LowFrameRate, stream);
			lock (warnings)
			{
				Assert.Equal(image, warnings.Last());
			}
		}
		finally
		{
			generator.ColorImageFrameReady -= onColor;
			generator.Shutdown();
		}
	}

	[Theory]
	[InlineData("absent", typeof(CameraAbsentException))]
	[InlineData("busy", typeof(CameraBusyException))]
	public void StartReportsAMissingOrBusyCamera(string camera, Type expected)
	{
		// With no pose file, DALTETOR_CAMERA set to absent or busy makes Start throw the matching
		// exception.
		var generator = Initialize(null, camera);
		try
		{
			Assert.Throws(expected, () => generator.Start());
		}
		finally
		{
			// The camera variable is cleared so later tests start with a camera present.
			Environment.SetEnvironmentVariable("DALTETOR_CAMERA", null);
			generator.Shutdown();
		}
	}

	[Fact]
	public void SmoothedHandsLagBehindAJump()
	{
		var seen = new List<Seen>();
		var handler = Collect(seen);
		var generator = Initialize("tracking_hands.txt");
		try
		{
			// Enable comes before Start, so smoothing applies from the first frame; with
			// Correction 0, the trend stays 0 and each frame moves a hand halfway from its last
			// output toward the input.
			generator.DataStream.Enable(new TransformSmoothParameters { Smoothing = 0.5f, Correction = 0f, MaxNumberOfConsecutiveRemovals = 0 });
			generator.DataFrameReady += handler;
			generator.Start();
			// The head is not smoothed: its x tells the frames after the jump.
			Func<Seen, bool> jumped = s => s.Skeleton.Joints[JointType.Head].skeletonPoint.ImgCoordNormHorizontal > 0.51f;
			Wait(() => Snapshot(seen).Count(jumped) > 20);
			var after = Snapshot(seen).Where(jumped).ToArray();
			float firstY = after[0].Skeleton.Joints[JointType.HandRight].skeletonPoint.ImgCoordNormVertical;
			// The first hand y after the jump lies between 0.17 and 0.55, short of 0.16; after
			// twenty halvings, the hands have reached 0.16 to two decimals.
			Assert.InRange(firstY, 0.17f, 0.55f);
			Assert.Equal(0.16f, after.Last().Skeleton.Joints[JointType.HandLeft].skeletonPoint.ImgCoordNormVertical, 2);
			Assert.Equal(0.16f, after.Last().Skeleton.Joints[JointType.HandRight].skeletonPoint.ImgCoordNormVertical, 2);
		}
		finally
		{
			generator.DataFrameReady -= handler;
			generator.Shutdown();
		}
	}
}
