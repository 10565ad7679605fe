/*
 * A TextBox that reformats a license key as the user types or pastes it: SumCount groups of
 * BasicLength characters joined by SpChar, which is 5-5-5-5-5 with hyphens by default. Every text
 * change runs IsDeleting and ChartCheck first, then one of two formatters chosen by
 * ShowSpCharFirst. While Delete or Backspace is held, nothing is reformatted. The formatters
 * rewrite Text directly, which raises OnTextChanged again, so each rule fires only when the text
 * is in the exact state it repairs. After each rewrite the caret is moved to the end.
 */
using System;

namespace DriverEasyWPF.Utils
{
    public class LicenseTextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Recomputed by IsDeleting at the start of every formatting pass, so no value carries over
        /// from an earlier change.
        /// </summary>
        private bool isDeleting = false;

        //基本长度
        public int BasicLength { get; set; }

        //总个数
        public int SumCount { get; set; }

        //分割字符
        public string SpChar { get; set; }

        //辅助字符是否在第一 0:末尾 1:在最前
        public bool ShowSpCharFirst { get; set; }


        /// <summary>
        /// Formatting runs after the base handler, so TextChanged listeners see the raw text first
        /// and then each rewrite as a further change.
        /// </summary>
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // true selects LicenseFormat, which appends the separator as soon as a group fills.
            // false selects LicenseFormatDefault, which inserts the separator only when the next
            // group's first character arrives.
            if (ShowSpCharFirst)
            {
                LicenseFormat();
            }
            else
            {
                LicenseFormatDefault();
            }
        }

        private void LicenseFormat()
        {
            IsDeleting();
            ChartCheck();

            //如果不是删除键盘上的按键，在需要添加中划线键盘的地方直接添加横线\
            if (!isDeleting)
            {
                // With the defaults, this loop checks separator positions 5, 11, 17 and 23. Typing
                // the fifth character of a group, as in ABCDE, makes the length 5, so a hyphen is
                // appended to give ABCDE-.
                for (int i = 0; i < SumCount - 1; i++)
                {
                    var indexTemp = BasicLength * (i + 1);
                    AddSpecialCharToLast(indexTemp + i);
                    // Offsets 7, 13, 19 and 25 catch a separator typed right after an automatic
                    // one. For example, ABCDE-- has length 7 with a hyphen at index 6, so it is
                    // cut back to ABCDE-.
                    AddChartSpecialCharToLast(indexTemp + (i + 2), SpChar);//在基本长度的位置去掉最后一个字符“-”
                }

                //计算字符串最后一个字符的分割符
                int seventhIndex = BasicLength * SumCount + (SumCount - 1);

                // With the defaults, 29 is the full formatted length. The second test catches a
                // pasted raw key of at least 25 characters that has no separator after index 0.
                if (Text.Length >= seventhIndex || (Text.Length >= SumCount * BasicLength && (Text.IndexOf(SpChar) <= 0)))
                {
                    string numStr = Text;
                    // Whitespace is trimmed only when something other than separators and spaces
                    // remains.
                    if (!string.IsNullOrEmpty(numStr.Replace(SpChar, string.Empty).Trim()))
                    {
                        numStr = numStr.Trim();
                    }

                    // The pattern hard-codes a hyphen and uppercase letters and digits. With a
                    // different SpChar, a correctly grouped key never matches and always goes
                    // through the rebuild below.
                    var pattern =
                        new System.Text.RegularExpressions.Regex(
                            "^([A-Z0-9]{" + BasicLength.ToString() + "}-){" + (SumCount - 1).ToString() +
                            "}[A-Z0-9]{" + BasicLength.ToString() + "}$");


                    if (!pattern.IsMatch(Text))//如果复制的字符串，则按照（5-5-5-5-5）的逻辑来处理 1
                    {
                        if (pattern.IsMatch(numStr))//正则表达式
                        {
                            Text = numStr;
                        }
                        else
                        {
                            // Rebuild path: separators are removed and the rest is regrouped by
                            // position only. Characters are neither filtered nor case-changed
                            // here.
                            var originalOrignalStr = numStr.Replace(SpChar, string.Empty);
                            var originalStrLength = originalOrignalStr.Length;

                            if (originalStrLength > 0)
                            {
                                // The group count is the length divided by BasicLength, rounded
                                // up, then capped at SumCount. For example, 27 characters give 6
                                // groups, capped to 5.
                                int num = originalStrLength % BasicLength == 0
                                    ? originalStrLength / BasicLength
                                    : originalStrLength / BasicLength + 1;

                                if (num > SumCount)
                                {
                                    num = SumCount;
                                }

                                var sb = new System.Text.StringBuilder();

                                for (int i = 0; i < num; i++)
                                {
                                    if (num == 1)
                                    {
                                        sb.Append(originalOrignalStr);
                                        if (originalOrignalStr.Length == BasicLength)
                                            sb.Append(SpChar);
                                    }
                                    else if (i == num - 1)
                                    {
                                        // The last group takes at most BasicLength characters, so
                                        // anything past SumCount*BasicLength is dropped. With 27
                                        // raw characters, the last group is indices 20 to 24 and
                                        // two characters are lost.
                                        var lastStr = originalOrignalStr.Substring((num - 1) * BasicLength);
                                        if (lastStr.Length <= BasicLength)
                                        {
                                            sb.Append(originalOrignalStr.Substring((num - 1) * BasicLength));
                                        }
                                        else
                                        {
                                            sb.Append(originalOrignalStr.Substring((num - 1) * BasicLength, BasicLength));
                                        }

                                        // A full last group gets a trailing separator only while
                                        // the raw text is shorter than SumCount*BasicLength.
                                        if (originalOrignalStr.Length < SumCount * BasicLength && lastStr.Length == BasicLength)
                                        {
                                            sb.Append(SpChar);
                                        }
                                    }
                                    else
                                    {

                                        // Each earlier group exists in full, because num was
                                        // rounded up from the raw length. Each one is exactly
                                        // BasicLength long and followed by SpChar.
                                        sb.Append(originalOrignalStr.Substring(BasicLength * i, BasicLength)).Append(SpChar);
                                    }
                                }
                                Text = sb.ToString();
                            }
                            else
                            {
                                // Text made only of separators is cleared.
                                Text = string.Empty;
                            }
                        }
                    }

                    AddCursorPositionAtLast();
                }
            }
        }

        private void LicenseFormatDefault()
        {
            IsDeleting();
            ChartCheck();
            if (!isDeleting)
            {
                // With the defaults, positions 5, 11, 17 and 23 are checked. ABCDEF, one character
                // past a full group, becomes ABCDE-F, so the separator appears only once the next
                // group starts.
                for (int i = 0; i < SumCount - 1; i++)
                {
                    var indexTemp = BasicLength * (i + 1);
                    RemoveLastChartSpecialChar(indexTemp + i);
                    AddSpecialCharToFirst(indexTemp + i);
                }

                int seventhIndex = BasicLength * SumCount + (SumCount - 1);

                // Anything beyond the formatted length, 29 by default, is cut off. Unlike
                // LicenseFormat, pasted raw keys are not regrouped here.
                if (Text.Length > seventhIndex)
                {
                    Text = Text.Substring(0, seventhIndex);
                    AddCursorPositionAtLast();
                }
            }
        }

        /// <summary>
        /// A variant of LicenseFormat with separator positions fixed at 5, 11, 17 and 23 and a
        /// final regroup that always builds five groups, so it lines up only with the default
        /// BasicLength and SumCount.
        /// </summary>
        private void LicenseFormat_Aeseared()
        {
            IsDeleting();
            ChartCheck();

            if (!isDeleting)
            {
                if (Text.Length == 6)
                {
                    if (Text[5].ToString().Equals(SpChar))
                    {
                        Text = Text;
                    }
                }

                if (Text.Length == 6)
                {
                    if (!Text[5].ToString().Equals(SpChar))
                    {
                        Text = Text.Substring(0, 5) + SpChar + Text.Substring(5);
                        AddCursorPositionAtLast();
                    }
                }

                if (Text.Length == 12)
                {
                    if (Text[11].ToString().Equals(SpChar))
                    {
                        Text = Text;
                    }
                }

                if (Text.Length == 12)
                {
                    if (!Text[11].ToString().Equals(SpChar))
                    {
                        Text = Text.Substring(0, 11) + SpChar + Text.Substring(11);
                        AddCursorPositionAtLast();
                    }
                }

                if (Text.Length == 18)
                {
                    if (Text[17].ToString().Equals(SpChar))
                    {
                        Text = Text;
                    }
                }

                if (Text.Length == 18)
                {
                    if (!Text[17].ToString().Equals(SpChar))
                    {
                        Text = Text.Substring(0, 17) + SpChar + Text.Substring(17);
                        AddCursorPositionAtLast();
                    }
                }

                if (Text.Length == 24)
                {
                    if (Text[23].ToString().Equals(SpChar))
                    {
                        Text = Text;
                    }
                }

                if (Text.Length == 24)
                {
                    if (!Text[23].ToString().Equals(SpChar))
                    {
                        Text = Text.Substring(0, 23) + SpChar + Text.Substring(23);
                        AddCursorPositionAtLast();
                    }
                }

                //计算字符串最后一个字符的分割符
                int seventhIndex = BasicLength * SumCount + (SumCount - 1);

                if (Text.Length >= seventhIndex || (Text.Length >= SumCount * BasicLength && (Text.IndexOf(SpChar) <= 0)))
                {
                    var pattern =
                        new System.Text.RegularExpressions.Regex(
                            "^([A-Z0-9]{" + BasicLength.ToString() + "}-){" + (SumCount - 1).ToString() +
                            "}[A-Z0-9]{" + BasicLength.ToString() + "}$");


                    if (!pattern.IsMatch(Text))//如果复制的字符串，则按照（5-5-5-5-5）的逻辑来处理 1
                    {
                        // strTemp must hold at least 5*BasicLength characters, or Substring throws
                        // ArgumentOutOfRangeException. Any characters past that are dropped.
                        var strTemp = Text.Replace(SpChar, string.Empty);
                        Text = strTemp.Substring(0, BasicLength) + SpChar +
                               strTemp.Substring(BasicLength, BasicLength) + SpChar +
                               strTemp.Substring(BasicLength * 2, BasicLength) + SpChar +
                               strTemp.Substring(BasicLength * 3, BasicLength) + SpChar +
                               strTemp.Substring(BasicLength * 4, BasicLength);
                    }

                    AddCursorPositionAtLast();
                }
            }
        }

        /// <summary>
        /// Removes every run of characters outside uppercase A-Z and 0-9, including lowercase
        /// letters and SpChar.
        /// </summary>
        private string GetStringChart()
        {
            var pattern = "[^A-Z0-9]+";

            return System.Text.RegularExpressions.Regex.Replace(Text, pattern, string.Empty);
        }

        /// <summary>
        /// Inserts SpChar at indexSpecialChar only when the text is exactly one character past that
        /// index and that character is not already SpChar.
        /// </summary>
        private void RemoveLastChartSpecialChar(int indexSpecialChar)
        {
            if (Text.Length == (indexSpecialChar + 1))
            {
                if (!Text[indexSpecialChar].ToString().Equals(SpChar))
                {
                    Text = Text.Substring(0, indexSpecialChar) + SpChar + Text.Substring(indexSpecialChar);
                    AddCursorPositionAtLast();
                }
            }
        }

        private void AddSpecialCharToFirst(int indexSpecialChar)
        {
            if (Text.Length == indexSpecialChar + 1)
            {
                if (Text[indexSpecialChar].ToString().Equals(SpChar))
                {
                    Text = Text;
                }
            }
        }

        /// <summary>
        /// Runs on every pass, so zero or negative sizes and an empty SpChar fall back to 5, 5 and
        /// a hyphen. The defaults are written back to the properties.
        /// </summary>
        private void ChartCheck()
        {
            if (BasicLength <= 0)
                BasicLength = 5;
            if (SumCount <= 0)
                SumCount = 5;
            if (string.IsNullOrEmpty(SpChar))
                SpChar = "-";
        }

        /// <summary>
        /// Reads the live keyboard state rather than the change itself. Any text change made while
        /// Delete or Backspace is down skips formatting, so separators can be deleted without being
        /// re-added.
        /// </summary>
        private void IsDeleting()
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Delete) ||
                      System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Back))
                isDeleting = true;
            else
                isDeleting = false;
        }

        /// <summary>
        /// Places the caret after the last character so typing continues at the end after a
        /// rewrite.
        /// </summary>
        private void AddCursorPositionAtLast()
        {
            Focus();
            SelectionStart = Text.Length;
        }

        /// <summary>
        /// Removes a trailing spChar when the text length equals indexSpecialChar.
        /// </summary>
        private void AddChartSpecialCharToLast(int indexSpecialChar, string spChar)
        {
            if (Text.Length == indexSpecialChar)
            {
                if (Text[indexSpecialChar - 1].ToString() == spChar)
                {
                    Text = Text.Substring(0, indexSpecialChar - 1);
                    AddCursorPositionAtLast();
                }
            }
        }

        /// <summary>
        /// Appends SpChar when the text length is exactly indexSpecialChar, which is right after a
        /// group fills.
        /// </summary>
        private void AddSpecialCharToLast(int indexSpecialChar)
        {
            if (Text.Length == indexSpecialChar)
            {
                Text = Text + SpChar;
                AddCursorPositionAtLast();
            }
        }
    }
}
