/*
 * Maps a numeric input to an output by piecewise linear blending between points parsed from the
 * Pairs string. Setting Pairs rebuilds _pairsList only when the text changes. Convert walks the
 * list to find the segment containing the input. Subclasses supply the blend for their output
 * type: plain doubles, or each side of a Thickness.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Yahoo.SharedWPF
{
    // LinearInterpolationConverter interpolates output over specified input points:
    // Usage is:
    //      Pairs = in_pt1:out1|in_pt2:out2[|...]
    // Input values above the last point give the last output.
    // If the output-type is a proportional (i.e. arithmatic) change, linear interpolation can be used:
    //      out_w = out_w1 + (out_w2 - out_w1) * (in - in_pt1) / (in_pt2 - in_pt1);
    public abstract class LinearInterpolationConverter<TOut> : IValueConverter
    {
        /// <summary>
        /// alpha is the input's fraction across the segment. 0 yields lastOutput and 1 yields
        /// thisOutput, but it can fall outside that range.
        /// </summary>
        protected abstract TOut CalculateOutputValue(TOut lastOutput, TOut thisOutput, double alpha);

        private string _pairs = string.Empty;
        public string Pairs { 
            get { return _pairs; } 
            set {
                if (_pairs != value) {
                    _pairs = value;
                    ParsePairs();
                }
            }
        }

        /// <summary>
        /// Points stay in the order written and are never sorted, so Convert assumes ascending
        /// inputs.
        /// </summary>
        private List<KeyValuePair<double, TOut>> _pairsList = new List<KeyValuePair<double, TOut>>();

        private void ParsePairs() {
            _pairsList.Clear();
            if (string.IsNullOrEmpty(Pairs)) {
                return;
            }

            
            string[] split = Pairs.Split('|');
            foreach (string pair in split) {
                string[] kvp = pair.Split(':');
                // Entries without a colon are skipped; text after a second colon is ignored.
                // Inputs are parsed with the invariant culture, so "." is the decimal mark.
                if(kvp.Length >=2 ){
                    double inVal = System.Convert.ToDouble(kvp[0], NumberFormatInfo.InvariantInfo);
                    // The output text goes through TOut's TypeConverter, so a Thickness can be
                    // written like "1,2,3,4".
                    TypeConverter tc = TypeDescriptor.GetConverter(typeof(TOut));

                    if (tc != null) {
                        TOut outVal = (TOut)tc.ConvertFromInvariantString(kvp[1]);
                        _pairsList.Add(new KeyValuePair<double, TOut>(inVal, outVal));
                    }
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no try/catch here, so a non-numeric value throws.
            double input = System.Convert.ToDouble(value);

            // With no parsed points, the value passes through unchanged.
            if (_pairsList.Count > 0)
            {
                double lastInput = _pairsList[0].Key;
                TOut lastOutput = _pairsList[0].Value;
                TOut result = lastOutput;

                for (int i = 1; i < _pairsList.Count; i++)
                {
                    double thisInput = _pairsList [i].Key;
                    TOut thisOutput = _pairsList[i].Value;
                    // Example: pairs "0:0|10:100|20:50" with input 15. Segment 0–10 fails (result
                    // 100), then segment 10–20 gives alpha (15-10)/(20-10)=0.5 and
                    // 100+(50-100)*0.5=75. An input below the first point gives negative alpha;
                    // with "0:10|100:20", input -50 gives alpha -0.5 and output 5.
                    if (input <= thisInput)
                    {
                        // calculate the percentage across the range:
                        double alpha = (input - lastInput) / (thisInput - lastInput);

                        result = CalculateOutputValue(lastOutput, thisOutput, alpha);
                        break;
                    }
                    else {
                        // The input lies past this point, so its output is kept in case no later
                        // segment contains the input.
                        result = thisOutput;
                    }

                    lastInput = thisInput;
                    lastOutput = thisOutput;
                }

                // With a single point, the loop never runs and that point's output is returned for
                // any input.
                return result;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class DoubleLinearInterpolationConverter : LinearInterpolationConverter<double>
    {
        protected override double CalculateOutputValue(double lastOutput, double thisOutput, double alpha)
        {
            // Example: lastOutput 10, thisOutput 20, alpha 0.25 gives 12.5.
            return lastOutput + ((thisOutput - lastOutput) * alpha );
        }
    }

    public class ThicknessLinearInterpolationConverter : LinearInterpolationConverter<System.Windows.Thickness>
    {
        protected override System.Windows.Thickness CalculateOutputValue(System.Windows.Thickness lastOutput, System.Windows.Thickness thisOutput, double alpha)
        {
            // Each side is blended independently with the same alpha.
            return new System.Windows.Thickness(
                            lastOutput.Left + (thisOutput.Left - lastOutput.Left) * alpha,
                            lastOutput.Top + (thisOutput.Top - lastOutput.Top) * alpha,
                            lastOutput.Right + (thisOutput.Right - lastOutput.Right) * alpha,
                            lastOutput.Bottom + (thisOutput.Bottom - lastOutput.Bottom) * alpha
                            );
        }
    }
}
