/*
 * Checks a password in three stages, each with its own error code under the caller's errTip. First
 * the length must be 8 to 15 (code -1). Next, a regex requires at least three of four character
 * classes: lowercase, uppercase, digit, and symbol or underscore (code -2). Last, ValidateString
 * rejects any four characters in a row that are identical or all from one class (code -3).
 */
using Infrastructure.Shared.Models;
using Z.ExtensionMethods.VB;

namespace Infrastructure.Shared.Helpers
{
    public class PasswordValidator
    {
        public static Result IsStrongPassword(string password,string errTip)
        {
            if (password.IsNullOrEmpty() || password.Length < 8 || password.Length > 15)
            {
                //密码为空，长度小于 8 或大于 15
                return Result.Fail(errTip, errCode: -1);
            }

            // Each alternative pairs three or four look-aheads with a minimum of eight characters.
            // Because the look-aheads scan to the end of the string, matching at the first
            // position decides the result. For example, Abcdefg1 has upper, lower and digit and
            // passes here, but fails the next stage on bcde.
            var regex = new System.Text.RegularExpressions.Regex(@"^((?=.*[a-z])(?=.*[A-Z])(?=.*[\W_])(?=.*\d)).{8,}|((?=.*[a-z])(?=.*[A-Z])(?=.*[\W_])).{8,}|((?=.*[a-z])(?=.*[A-Z])(?=.*\d)).{8,}|((?=.*[a-z])(?=.*[\W_])(?=.*\d)).{8,}|((?=.*[A-Z])(?=.*[\W_])(?=.*\d)).{8,}$");
            if (!regex.IsMatch(password))
            {
                //密码不符合规则
                return Result.Fail(errTip, errCode: -2);
            }

            // A password that passes the regex can still fail here: Ab1!Ab1! passes, while
            // Abcd1234!x fails on the four digits 1234.
            if (!ValidateString(password)) {
                return Result.Fail(errTip, errCode: -3);
            }
            return Result.Success("验证成功");

        }

        /// <summary>
        /// Inputs shorter than four characters always pass. Otherwise the method returns false on
        /// the first window of four consecutive characters that are all equal or all uppercase, all
        /// lowercase or all digits.
        /// </summary>
        public static bool ValidateString(string input)
        {
            if (input.Length < 4)
            {
                return true;
            }

            // The bound Length - 3 makes i + 3 the last index; an eight-character input is checked
            // in five windows starting at 0 through 4.
            for (int i = 0; i < input.Length - 3; i++)
            {
                // This check is what catches runs of four identical symbols, such as !!!!, which
                // IsSameType does not classify.
                if (input[i] == input[i + 1] && input[i + 1] == input[i + 2] && input[i + 2] == input[i + 3])
                {
                    return false;
                }

                if (IsSameType(input[i], input[i + 1], input[i + 2], input[i + 3]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the Unicode-aware char tests, so letters and digits outside ASCII also count toward
        /// a run, unlike the ASCII ranges in the regex.
        /// </summary>
        private static bool IsSameType(char a, char b, char c, char d)
        {
            bool allUpper = char.IsUpper(a) && char.IsUpper(b) && char.IsUpper(c) && char.IsUpper(d);
            bool allLower = char.IsLower(a) && char.IsLower(b) && char.IsLower(c) && char.IsLower(d);
            bool allDigit = char.IsDigit(a) && char.IsDigit(b) && char.IsDigit(c) && char.IsDigit(d);

            return allUpper || allLower || allDigit;
        }
    }
}
