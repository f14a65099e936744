/*
 * Turns a numeric bound value into a bool by testing it against a parameter string such as ">=10".
 * The leading operator is stripped from the parameter and the rest is parsed as a double. The
 * value is compared with that number. If no operator matches, or anything fails (a null or
 * non-string parameter, unparsable text), the original value is returned unchanged. Instance lets
 * markup share one converter object.
 */
using System;
using System.Windows.Data;

namespace Yahoo.SharedWPF {
    public class ComparisonConverter : IValueConverter {
        public static ComparisonConverter Instance = new ComparisonConverter();

        /// <summary>
        /// Two-character operators are listed before "&lt;" and "&gt;". Otherwise "&gt;=10" would
        /// match "&gt;" and leave "=10", which fails to parse.
        /// </summary>
        private static string[] operators = {"!=", ">=", "<=", "==", "<", ">"};

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // The value and the remaining parameter text are parsed with the current thread
                // culture, not the culture argument.
                double d = System.Convert.ToDouble(value);

                string s = (string)parameter;

                // compare against each operator, remove matches and compare what's left - e.g. >=10 loses the >= to result in 10
                foreach (string op in operators) {
                    if (s.StartsWith(op)) {
                        s = s.Substring(op.Length);

                        // compare to the rest, convert to double first
                        double dCompareTo = System.Convert.ToDouble(s);
                        // Example: value 12 with ">=10" compares 12 to 10, gets a positive result,
                        // and returns true.
                        int iResult = d.CompareTo(dCompareTo);

                        switch (op) {
                            case "!=":
                                return (iResult != 0);

                            case ">=":
                                return (iResult > -1);

                            case "<=":
                                return (iResult < 1);

                            case "==":
                                return (iResult == 0);

                            case "<":
                                return (iResult == -1);
        
                            case ">":

                                return (iResult == 1);
                        }

                        break;
                    }
                }
            } catch (System.Exception) {
                // garbage data or failed cast - just return the original value
            }

            // Reached when no operator prefix matched or an exception was swallowed.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Conversion is one-way only, so a two-way binding that writes back will throw here.
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
