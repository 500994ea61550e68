/*
 * Keeps a moving average of angles in degrees over a fixed window, averaging the cosine and sine
 * of each angle rather than the raw values so that wraparound works. AddAngle fills queues of x
 * and y components; once the window is full, each new angle replaces the oldest. Average reads the
 * mean vector back as an angle.
 */
using System;
using System.Collections.Generic;

namespace GARRINIX.Positioning
{
    public class AngularMovingAverage
    {
        /// <summary>
        /// Window length n; Average stays null until exactly n angles have been added.
        /// </summary>
        private readonly int _numberOfAverages;
        private readonly Queue<double> _xValues;
        private readonly Queue<double> _yValues;
        private double _averageX;
        private double _averageY;
        private double _buildupSumX;
        private double _buildupSumY;
        private int _dataPointCount;

        public double? Average
        {
            get
            {
                if (_numberOfAverages == _dataPointCount)
                {
                    // Atan2 returns (-180, 180] degrees; e.g. 350 and 10 with n = 2 give x ≈
                    // 0.985, y = 0, so 0 rather than 180.
                    return Math.Atan2(_averageY, _averageX) * 180 / Math.PI;
                }
                return null;
            }
        }

        public AngularMovingAverage(int numberOfAverages)
        {
            _numberOfAverages = numberOfAverages;
            _xValues = new Queue<double>();
            _yValues = new Queue<double>();
        }

        public void AddAngle(double angle)
        {
            var angleInRadians = angle * Math.PI / 180;
            var xValue = Math.Cos(angleInRadians);
            var yValue = Math.Sin(angleInRadians);

            // Buildup phase: sums are accumulated and the averages are set only when the count
            // reaches n.
            if (_dataPointCount != _numberOfAverages)
            {
                _dataPointCount++;
                _xValues.Enqueue(xValue);
                _buildupSumX += xValue;
                _yValues.Enqueue(yValue);
                _buildupSumY += yValue;

                if (_dataPointCount == _numberOfAverages)
                {
                    _averageX = _buildupSumX / _numberOfAverages;
                    _averageY = _buildupSumY / _numberOfAverages;
                }
                return;
            }

            // Full window: the oldest component leaves and the new one enters, each weighted 1/n,
            // so the mean moves in constant time.
            var oldestX = _xValues.Dequeue();
            _averageX = _averageX - oldestX / _numberOfAverages + xValue / _numberOfAverages;
            _xValues.Enqueue(xValue);

            var oldestY = _yValues.Dequeue();
            _averageY = _averageY - oldestY / _numberOfAverages + yValue / _numberOfAverages;
            _yValues.Enqueue(yValue);
        }

        /// <summary>
        /// Returns to the buildup phase, so Average is null again until n new angles arrive.
        /// </summary>
        public void Clear()
        {
            _dataPointCount = 0;
            _averageX = 0;
            _averageY = 0;
            _buildupSumX = 0;
            _buildupSumY = 0;
            _xValues.Clear();
            _yValues.Clear();
        }
    }
}
