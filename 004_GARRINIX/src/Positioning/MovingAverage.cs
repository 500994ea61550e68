using System.Collections.Generic;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Represents an n-number moving average calculator, in order to smooth the averaged out values.
    /// </summary>
    public class MovingAverage
    {
        /// <summary>
        /// Average stays null until numberOfAverages values have been added, and after that the
        /// window slides. With zero, the first AddValue dequeues from an empty queue and throws.
        /// </summary>
        public MovingAverage(int numberOfAverages)
        {
            _numberOfAverages = numberOfAverages;
            _values = new Queue<double>();
        }

        /// <summary>
        /// Gets the average, or null if not enough samples have been added.
        /// </summary>
        /// <value>The average.</value>
        public double? Average
        {
            get
            {
                var haveValidReference = _numberOfAverages == _dataPointCount;

                return haveValidReference ? _average : (double?) null;
            }
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="value">The value to add.</param>
        public void AddValue(double value)
        {
            if (_dataPointCount != _numberOfAverages)
            {
                _dataPointCount += 1;

                _values.Enqueue(value);

                _buildupSum += value;

                if (_dataPointCount == _numberOfAverages)
                {
                    _average = _buildupSum/_numberOfAverages;
                }
            }
            else
            {
                var oldest = _values.Dequeue();
                // Updates the average in place instead of summing again. For a window of 3 holding
                // 1, 2 and 3 (average 2), adding 6 gives 2 - 1/3 + 6/3 = 3.667. Rounding error can
                // build up over many updates.
                _average = _average - oldest/_numberOfAverages + value/_numberOfAverages;

                _values.Enqueue(value);
            }
        }

        /// <summary>
        /// After clearing, Average is null until the window is full again.
        /// </summary>
        public void Clear()
        {
            _dataPointCount = 0;
            _average = 0;
            _buildupSum = 0;

            _values.Clear();
        }

        private readonly int _numberOfAverages;
        private readonly Queue<double> _values;
        private double _average;
        private double _buildupSum;
        private int _dataPointCount;
    }
}
