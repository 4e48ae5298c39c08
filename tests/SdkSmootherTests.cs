/*
 * Checks Smoother on a single point. The first frame is passed through raw, and later frames blend
 * the input with a prediction from the last value and trend. An outlier is replaced by the
 * prediction up to a limit of removals in a row. Older frames and the first frame after
 * LostTracking pass through unsmoothed, and DataStream.Enable refuses smoothing outside 0 to 1.
 */
using System;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using Xunit;

public class SdkSmootherTests
{
	private static Smoother Create(TransformSmoothParameters p)
	{
		var smoother = new Smoother(1);
		smoother.SetParameters(p.Smoothing, p.Correction, p.OutlierRemovalSensitivity, p.MaxNumberOfConsecutiveRemovals);
		return smoother;
	}

	private static Point[] At(float x)
	{
		// X and ImgCoordNormHorizontal get the same value; the tests read ImgCoordNormHorizontal
		// from the output.
		return new[] { new Point { X = x, ImgCoordNormHorizontal = x } };
	}

	private static float Step(Smoother smoother, float x, long frame)
	{
		Point[] output;
		// Step requires a true result; only the older-frame test expects false.
		Assert.True(smoother.SmoothAndRemoveOutliers(At(x), out output, frame));
		return output[0].ImgCoordNormHorizontal;
	}

	[Fact]
	public void FirstFrameIsRawThenInputIsBlendedWithThePrediction()
	{
		var smoother = Create(new TransformSmoothParameters { Smoothing = 0.5f, Correction = 0.5f, MaxNumberOfConsecutiveRemovals = 0 });

		Assert.Equal(0.2f, Step(smoother, 0.2f, 1));
		// 0.5 * 0.4 + 0.5 * (0.2 + trend 0) = 0.3; trend becomes 0.5 * 0.1 = 0.05.
		Assert.Equal(0.3f, Step(smoother, 0.4f, 2), 5);
		// 0.5 * 0.4 + 0.5 * (0.3 + 0.05) = 0.375.
		Assert.Equal(0.375f, Step(smoother, 0.4f, 3), 5);
	}

	[Fact]
	public void AnOutlierIsReplacedByThePredictionUpToTheLimit()
	{
		var smoother = Create(new TransformSmoothParameters { Smoothing = 1f, Correction = 1f, OutlierRemovalSensitivity = 2, MaxNumberOfConsecutiveRemovals = 1 });
		Step(smoother, 0.5f, 1);

		// Trend 0: any jump is further than 2 * 0 from the last value and the prediction 0.5.
		Assert.Equal(0.5f, Step(smoother, 0.9f, 2));
		// One removal in a row is the limit, so the same jump is now taken.
		Assert.Equal(0.9f, Step(smoother, 0.9f, 3));
	}

	[Fact]
	public void AnOlderFrameIsPassedThroughUnsmoothed()
	{
		// Frames 5 and 6 come first, so frame 4 is older: it returns false with the input
		// unchanged.
		var smoother = Create(new TransformSmoothParameters());
		Step(smoother, 0.2f, 5);
		Step(smoother, 0.4f, 6);

		Point[] output;
		Assert.False(smoother.SmoothAndRemoveOutliers(At(0.9f), out output, 4));
		Assert.Equal(0.9f, output[0].ImgCoordNormHorizontal);
	}

	[Fact]
	public void AfterLostTrackingTheNextFrameIsRaw()
	{
		var smoother = Create(new TransformSmoothParameters());
		Step(smoother, 0.2f, 1);
		Step(smoother, 0.4f, 2);

		// LostTracking drops the history, so frame 3 returns 0.8 raw instead of a blend with 0.4.
		smoother.LostTracking();

		Assert.Equal(0.8f, Step(smoother, 0.8f, 3));
	}

	[Fact]
	public void SmoothingOutsideZeroToOneIsRefused()
	{
		var generator = new Generator();

		Assert.Throws<ArgumentOutOfRangeException>(() => generator.DataStream.Enable(new TransformSmoothParameters { Smoothing = 1.2f }));
		// The failed Enable leaves the stream disabled.
		Assert.False(generator.DataStream.IsEnabled);
	}
}
