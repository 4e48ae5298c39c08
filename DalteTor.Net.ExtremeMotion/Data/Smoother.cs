/*
 * Applies double exponential (Holt) smoothing with outlier rejection to a fixed number of points,
 * one slot per joint. Between calls, each slot keeps its previous filtered value, its trend and a
 * count of consecutive outliers. The caller sets coefficients and limits with SetParameters, then
 * passes each frame's points with the frame number to SmoothAndRemoveOutliers. LostTracking makes
 * the next call restart from raw input. Frame numbers are expected to rise: an older number is
 * passed through unsmoothed, and a repeated number returns the last result.
 */
using System;
using DalteTor.Net.ExtremeMotion.Data;

namespace DalteTor.Net.ExtremeMotion.Data
{
    internal class Smoother
    {
         /// <summary>
         /// Weight of the new input in the filtered value: 1 follows the input exactly, and 0
         /// follows only the prediction of previous value plus trend.
         /// </summary>
         private float _smoothingCoeffA;
         /// <summary>
         /// Weight of the latest change in the new trend; the old trend gets the remainder.
         /// </summary>
         private float _smoothingCoeffB;
         private Point[] _previousTrend;
         private Point[] _previousFilteredValue;
         private long _currentFrameNum;
         private bool _firstFrame;
         private int _numOfSmoothedJoints;
         /// <summary>
         /// Multiplier on the trend's length; the product is the distance a point may move from the
         /// previous value and from the prediction before it counts as an outlier.
         /// </summary>
         private float _outlierRemovalSensitivity;
         /// <summary>
         /// For each slot, how many frames in a row have been replaced by the prediction.
         /// </summary>
         private short[] _consecutiveOutliers;
         private int _maxNumberOfConsecutiveRemovals;

        /// <summary>
        /// Sizes all per-slot state to numOfJoints; SetParameters replaces the coefficients and
        /// limits, and DataStream calls it right after construction.
        /// </summary>
        public Smoother(int numOfJoints = 2, int outlierRemovalSensitivity = 10, int maxNumberOfConsecutiveRemovals = 10)
        {
            this._numOfSmoothedJoints = numOfJoints;
            this._smoothingCoeffA = 0.35f;
            this._smoothingCoeffA = 0.7f;
            this._currentFrameNum = 0;
            this._firstFrame = true;
            this._previousFilteredValue = new Point[this._numOfSmoothedJoints];
            this._previousTrend = new Point[this._numOfSmoothedJoints];
            this._outlierRemovalSensitivity = outlierRemovalSensitivity;
            this._maxNumberOfConsecutiveRemovals = maxNumberOfConsecutiveRemovals;
            this._consecutiveOutliers = new short[this._numOfSmoothedJoints];
            for (int i =0; i < this._numOfSmoothedJoints; i++)
            {
                this._consecutiveOutliers[i] = 0;
            }
        }

        public void SetParameters(float coeffA, float coeffB, int outlierRemovalSensitivity, int maxNumberOfConsecutiveRemovals)
        {
            this._smoothingCoeffA = coeffA;
            this._smoothingCoeffB = coeffB;
            this._outlierRemovalSensitivity = outlierRemovalSensitivity;
            this._maxNumberOfConsecutiveRemovals = maxNumberOfConsecutiveRemovals;
        }

        public void LostTracking()
        {
            this._firstFrame = true;
        }

        private Boolean isOutlier(Point input, int index)
        {
            // The input must exceed the threshold against both the previous value and the
            // prediction. For example, sensitivity 10 and trend (0.01, 0) give a threshold of 0.1.
            // With previous value (0.5, 0.5), the input (0.7, 0.5) is 0.2 from it and 0.19 from
            // the prediction (0.51, 0.5), so it is an outlier. Only the image coordinates are
            // tested.
            if (distance(input, this._previousFilteredValue[index]) > this._outlierRemovalSensitivity * norm(this._previousTrend[index]))
            {
                return (distance(input, new Point() 
                    { ImgCoordNormVertical = this._previousFilteredValue[index].ImgCoordNormVertical + this._previousTrend[index].ImgCoordNormVertical,
                        ImgCoordNormHorizontal = this._previousFilteredValue[index].ImgCoordNormHorizontal + this._previousTrend[index].ImgCoordNormHorizontal})
                    > this._outlierRemovalSensitivity * norm(this._previousTrend[index]));
            }
            return false;
 
        }

        /// <summary>
        /// Euclidean distance in the image plane only; X, Y and Z are ignored.
        /// </summary>
        private double distance(Point a, Point b)
        {
            return norm(new Point() { ImgCoordNormVertical = a.ImgCoordNormVertical - b.ImgCoordNormVertical, ImgCoordNormHorizontal = a.ImgCoordNormHorizontal - b.ImgCoordNormHorizontal });
        }

        private double norm(Point a)
        {
            return Math.Sqrt(Math.Pow(a.ImgCoordNormVertical, 2) + Math.Pow(a.ImgCoordNormHorizontal, 2));
        }

        /// <summary>
        /// smoothens and removes outliers from the created skeleton
        /// </summary>
        /// <param name="input">array of points, each point is presented as <see cref="Point"/> object, an array represents the current new/raw joints</param>
        /// <param name="output">the output, the smoothened joints</param>
        /// <param name="frameNum">frame number (frame time stamp) for the current frame </param>
        /// <returns>true when smoothing succeeds, false in case of a dropped frame</returns>
        public bool SmoothAndRemoveOutliers(Point[] input, out Point[] output, long frameNum)
        {
            // The first frame after construction or LostTracking is returned unchanged and becomes
            // the previous value with a zero trend, under its frame number; the output and the
            // stored state are the same array.
            if (this._firstFrame)
            {
                this._previousFilteredValue = input;
                this._previousTrend = new Point[this._numOfSmoothedJoints];
                output = input;
                this._firstFrame = false;
                this._currentFrameNum = frameNum;
                return true;
            }
            // An older frame is passed through raw and leaves the state untouched; the false
            // result tells the caller to keep its own points.
            if (frameNum < this._currentFrameNum)
            {
                output = input;
                return false; // Dropped Frame - Previous Frame later than current frame (shouldn't happen, unless frames dropped by DAL)
            }
            // A repeated frame number returns the stored result again without advancing the
            // filter.
            if (frameNum == this._currentFrameNum) // Already smoothed skeleton frame drawn, skeleton has not changed since previous frame
            {
                output = this._previousFilteredValue;
                return true; 
            }

            Point[] resultFilter = new Point[this._numOfSmoothedJoints];
            Point[] resultTrend = new Point[this._numOfSmoothedJoints];

            for (int i = 0; i < this._numOfSmoothedJoints; i++) 
            {
                // Once a slot has been replaced the maximum number of times in a row, the
                // short-circuit skips the test, so the next input is accepted and the counter
                // resets.
                if (_consecutiveOutliers[i] < this._maxNumberOfConsecutiveRemovals && isOutlier(input[i], i))
                {
                    this._consecutiveOutliers[i]++;
                    // An outlier is replaced by the prediction, previous value plus trend, in all
                    // five coordinates.
                    resultFilter[i] = new Point()
                    {
                        ImgCoordNormVertical = this._previousFilteredValue[i].ImgCoordNormVertical + this._previousTrend[i].ImgCoordNormVertical,
                        ImgCoordNormHorizontal = this._previousFilteredValue[i].ImgCoordNormHorizontal + this._previousTrend[i].ImgCoordNormHorizontal,
                        X = this._previousFilteredValue[i].X + this._previousTrend[i].X,
                        Y = this._previousFilteredValue[i].Y + this._previousTrend[i].Y,
                        Z = this._previousFilteredValue[i].Z + this._previousTrend[i].Z 
                    };
                }
                else 
                {
                    this._consecutiveOutliers[i] = 0;
                    // Filtered equals A times input plus (1 - A) times (previous + trend). For
                    // example, A 0.5, previous X 0.2, trend 0.1 and input 0.4 give 0.35.
                    resultFilter[i].X = this._smoothingCoeffA * input[i].X + (1 - this._smoothingCoeffA) * (this._previousFilteredValue[i].X + this._previousTrend[i].X); // Filter smoothing
                    resultFilter[i].Y = this._smoothingCoeffA * input[i].Y + (1 - this._smoothingCoeffA) * (this._previousFilteredValue[i].Y + this._previousTrend[i].Y);
                    resultFilter[i].Z = this._smoothingCoeffA * input[i].Z + (1 - this._smoothingCoeffA) * (this._previousFilteredValue[i].Z + this._previousTrend[i].Z);

                    resultFilter[i].ImgCoordNormVertical = this._smoothingCoeffA * input[i].ImgCoordNormVertical + (1 - this._smoothingCoeffA) * (this._previousFilteredValue[i].ImgCoordNormVertical + this._previousTrend[i].ImgCoordNormVertical);
                    resultFilter[i].ImgCoordNormHorizontal = this._smoothingCoeffA * input[i].ImgCoordNormHorizontal + (1 - this._smoothingCoeffA) * (this._previousFilteredValue[i].ImgCoordNormHorizontal + this._previousTrend[i].ImgCoordNormHorizontal);
                }

                // Trend equals B times (filtered - previous) plus (1 - B) times the old trend.
                // Continuing the example with B 0.5 gives 0.5 * 0.15 + 0.5 * 0.1 = 0.125. An
                // outlier's replacement value feeds the trend the same way.
                resultTrend[i].X = this._smoothingCoeffB * (resultFilter[i].X - this._previousFilteredValue[i].X) + (1 - this._smoothingCoeffB) * this._previousTrend[i].X; // New trend calculation
                resultTrend[i].Y = this._smoothingCoeffB * (resultFilter[i].Y - this._previousFilteredValue[i].Y) + (1 - this._smoothingCoeffB) * this._previousTrend[i].Y;
                resultTrend[i].Z = this._smoothingCoeffB * (resultFilter[i].Z - this._previousFilteredValue[i].Z) + (1 - this._smoothingCoeffB) * this._previousTrend[i].Z;

                resultTrend[i].ImgCoordNormVertical = this._smoothingCoeffB * (resultFilter[i].ImgCoordNormVertical - this._previousFilteredValue[i].ImgCoordNormVertical) + (1 - this._smoothingCoeffB) * this._previousTrend[i].ImgCoordNormVertical;
                resultTrend[i].ImgCoordNormHorizontal = this._smoothingCoeffB * (resultFilter[i].ImgCoordNormHorizontal - this._previousFilteredValue[i].ImgCoordNormHorizontal) + (1 - this._smoothingCoeffB) * this._previousTrend[i].ImgCoordNormHorizontal;
            }

            // The returned array is also the stored state, so callers must only read it.
            this._previousFilteredValue = resultFilter;
            this._previousTrend = resultTrend;
            output = resultFilter;
            this._currentFrameNum = frameNum;
            return true;
        }
    }
}
