using System;
using UnityEngine;

namespace NorviMex.Sauron.Network
{
    public static class NetworkUtility
    {
        public static bool IsValidNetworkPath(string path)
        {
            if (path == null || path.Length == 0)
                return false;

            Uri uriResult;
            return Uri.TryCreate(path, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        private static char[] alphabetForBase36 =
                {'0', '1', '2', '3', '4',
                 '5', '6', '7', '8', '9',
                 'a', 'b', 'c', 'd', 'e',
                 'f', 'g', 'h', 'i', 'j',
                 'k', 'l', 'm', 'n', 'o',
                 'p', 'q', 'r', 's', 't',
                 'u', 'v', 'w', 'x', 'y',
                 'z'};

        public const string STATUS_SUCCESSFUL = "successful";
        public const string STATUS_ERROR = "error";

        /// <summary>
        /// Converts the given number to the base 36 numeral system.
        /// </summary>
        /// <param name="value">The number to convert.</param>
        /// <returns></returns>
        public static string ConvertToBase36(long value)
        {
            int radix = 36;
            string result = "";
            if (value < radix)
            {
                return alphabetForBase36[value].ToString().ToUpper();
            }
            // While the quotient is not zero, find the remainder of the
            // quotient when divided by the radix, convert the remainder to
            // a digit and add it to the left-hand side of the result.Update
            // the quotient by dividing it by the radix.
            else
            {
                while (value != 0)
                {
                    long remainder = value % radix;
                    value = Convert.ToInt64(Math.Floor((double)(value / radix)));
                    result = alphabetForBase36[remainder].ToString() + result;
                }
            }
            return result.ToUpper();
        }

        public static long ConvertFromBase36(string value)
        {
            long result = 0;
            value = value.ToLower();
            for (int i = 0; i < value.Length; i++)
            {
                result += (Array.FindIndex(alphabetForBase36, x => x == value[i]) * (long)Math.Pow(alphabetForBase36.Length, value.Length - i - 1));
            }
            return result;
        }

        public static string CleanupURL(string url)
        {
            string[] cutUrl = url.Split('/');
            string result = "";
            for (int i = 0; i < cutUrl.Length; i++)
            {
                if (i > 2)
                {
                    result = result + "/" + cutUrl[i];
                }
            }
            return result;
        }
    }
}
