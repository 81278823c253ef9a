/*
 * Evaluates arithmetic, comparisons and NC functions held as text, returning numbers as
 * four-decimal strings. string_calc substitutes #n variables through
 * NCGrbl_converter.variable_to_num, so its results depend on the converter's static variable
 * table. Arithmetic is done by string_operation: term_operater_term_extractar finds one operator
 * with the numbers on both sides, Calc computes that single operation with DataTable.Compute, and
 * the result replaces the original text, repeating until that operator is gone. Conditions are
 * split at the comparison operator, each side is reduced with string_calc, and the two numbers are
 * then compared through Calc.
 */
using System;
using System.Linq;


namespace NCGrbl_Converter
{
    public static class string_to_num
    {
        public class analyze_props
        {
            public string bmp_file_path { get; set; }
            public string file_name { get; set; }
            public string output_folder_path { get; set; }
        }

        /// <summary>
        /// 入力した文字列に対して入力した文字(列)があるカウントし返す（spritの代わりに使用可能）
        /// </summary>
        /// <param name="input_str"></param>
        /// <param name="count_word"></param>
        /// <returns></returns>
        public static int string_word_count(string input_str, string count_word)
        {
            // Gives the number of characters removed, which equals the count of occurrences only
            // for a one-character word such as "["; for "AB" in "ABAB" it gives 4.
            return (input_str.Length - input_str.Replace(count_word, "").Length);
        }

        /// <summary>
        /// 入力した文字列から整数を取り出す
        /// </summary>
        /// <param name="input_str"></param>
        /// <returns></returns>
        public static int? string_head_to_num(string input_str)
        {
            bool isnum = false;
            int? output_num = null;
            // Grows a prefix until it no longer parses as an integer and returns the last one that
            // did: "12X" gives 12 and "1+2.0000" gives 1, while a first character that does not
            // parse alone, such as "X" or "-", gives null.
            for (int num_find = 1; (num_find <= input_str.Length); num_find++)
            {
                string num_find_str = input_str.Substring(0, num_find);

                int int_find_num = 0;
                isnum = int.TryParse(num_find_str, out int_find_num);

                if (!isnum && num_find > 1)
                {
                    num_find = num_find - 1;
                    output_num = int.Parse(input_str.Substring(0, num_find));
                    break;
                }
                else if (!isnum)
                {
                    output_num = null;
                    break;
                }
                output_num = int_find_num;
            }
            
            return output_num;
        }

        /// <summary>
        /// 入力した文字列の整数部分の桁数を返す
        /// </summary>
        /// <param name="input_str"></param>
        /// <returns></returns>
        public static int string_head_to_num_Length(string input_str)
        {
            bool isnum = false;
            int int_find_num = 0;

            int num_find = 0;
            // Counts the leading digits in the same way: "1Y" gives 1 and "X" gives 0.
            for (num_find = 0; (num_find <= input_str.Length); num_find++)
            {
                if (num_find == 0)
                {
                    num_find = 1;
                }
                string num_find_str = input_str.Substring(0, num_find);

                isnum = int.TryParse(num_find_str, out int_find_num);

                if (!isnum && num_find >= 1 && num_find_str.Substring(num_find_str.Length - 1, 1) != ".")
                {
                    num_find = num_find - 1;
                    break;
                }
                else if (!isnum)
                {
                    num_find = 0;
                    break;
                }
            }
            // When the whole string is digits the loop ends one past its length, e.g. at 3 for
            // "15", and this brings it back to 2.
            if (num_find >= input_str.Length)
            {
                num_find = input_str.Length;
            }
            return num_find;
        }

        /// <summary>
        /// 条件式をboolで出力
        /// </summary>
        /// <param name="input_str"></param>
        /// <returns></returns>
        public static bool string_conditional_exp_calc(string input_str)
        {
            string wait_output_str = input_str.Replace(" ", "");
            double forward_value = double.NaN;
            double back_value = double.NaN;
            // Each operator is checked in list order and the last match wins, so "3<=5", which
            // contains both "<" and "<=", is split at "<=".
            string[] conditional_list = {"<","<=",">",">=","==","!="};
            string serached_conditional = "";
            foreach (string conditional in conditional_list)
            {
                if (wait_output_str.Contains(conditional))
                {
                    serached_conditional = conditional;
                }
            }
            string forward_str="";
            string back_str = "";

            string[] Split_char = { serached_conditional };
            string[] sp_string_str = wait_output_str.Split(Split_char, StringSplitOptions.None);
            // Each side is reduced to a number first, e.g. "#1<10.0000" with #1 at "3.0000"
            // becomes "3.0000<10.0000".
            forward_str = string_calc(sp_string_str[0]);
            back_str = string_calc(sp_string_str[1]);
            
            wait_output_str = wait_output_str.Replace(sp_string_str[0], forward_str);
            wait_output_str = wait_output_str.Replace(sp_string_str[1], back_str);

            string conditional_due_ex_str_0 = term_operater_term_extractar(wait_output_str, serached_conditional, out forward_value, out back_value);
            // DataTable expressions use "=" and "<>" for equality and inequality.
            conditional_due_ex_str_0 = conditional_due_ex_str_0.Replace("==", "=").Replace("!=", "<>");

            return conditional_due_ex_str_0.Calc<bool>(forward_value, back_value);
        }

        /// <summary>
        /// 計算式の文字列を演算して評価値を返す
        /// </summary>
        /// <param name="input_str"></param>
        /// <returns></returns>
        public static string string_calc(string input_str)
        {
            // Variables are replaced before arithmetic, so "#1*2" with #1 at "3.0000" is evaluated
            // as "3.0000*2", giving "6.0000".
            string str = input_str;
            if (input_str.Contains("#"))
            {
                str = NCGrbl_converter.variable_to_num(str);
            }

            return Arithmetic_calclater(str);
        }

        /// <summary>
        /// 四則演算を算出
        /// </summary>
        /// <param name="input_str"></param>
        /// <returns></returns>
        static private string Arithmetic_calclater(string input_str)
        {
            // The operators are applied in passes: '*' and '/' together first, then '+' and '-'.
            // Each pass works left to right.
            string replace_input_str = input_str.Replace(" ", "");
            string wait_output_str = replace_input_str;
            wait_output_str = string_operation(wait_output_str, "*");
            wait_output_str = string_operation(wait_output_str, "+");
            wait_output_str = string_operation(wait_output_str, "-");

            return wait_output_str;
        }

        /// <summary>
        /// ツール演算子組み込み関数の演算
        /// </summary>
        /// <param name="input_str"></param>
        /// <param name="calc_function"></param>
        /// <returns></returns>
        public static string NC_function_calcatoer(string input_str, string calc_function)
        {
            // Brackets are dropped and the argument is evaluated first, so "[30.0000]" becomes 30.
            double convert_double = double.Parse(string_calc(input_str.Replace("[", "").Replace("]", "")));
            double calc_function_result = double.NaN;

            switch (calc_function)
            {
                case "SQRT":
                    calc_function_result = Math.Sqrt(convert_double);
                    break;

                case "ABS":
                    calc_function_result = Math.Abs(convert_double);
                    break;

                case "SIN":
                    // SIN, COS and TAN take degrees and ATAN gives them, for example SIN[30]
                    // gives 0.5000 and ATAN[1] 45.0000.
                    calc_function_result = Math.Sin(convert_double * (Math.PI / 180));
                    break;

                case "COS":
                    calc_function_result = Math.Cos(convert_double * (Math.PI / 180));
                    break;

                case "TAN":
                    calc_function_result = Math.Tan(convert_double * (Math.PI / 180));
                    break;

                case "ATAN":
                    calc_function_result = Math.Atan(convert_double) * (180 / Math.PI);
                    break;

                case "FIX":
                    calc_function_result = Math.Truncate(convert_double);
                    break;

                case "FUP":
                    // FUP rounds away from zero and FIX toward it: under FUP 1.2 gives 2 and -1.2
                    // gives -2, while under FIX -1.7 gives -1.
                    calc_function_result = Math.Sign(convert_double) * Math.Ceiling(Math.Abs(convert_double));
                    break;

                default:
                    break;
            }
            return calc_function_result.ToString("F4");
        }

        /// <summary>
        /// 演算色等の両端数値文字列の組み合わせと，それらの演算子前後文字列の抜かした部分の抽出
        /// </summary>
        /// <param name="input_str"></param>
        /// <param name="search_operarter"></param>
        /// <param name="forward_value"></param>
        /// <param name="back_value"></param>
        /// <returns></returns>
        static public string term_operater_term_extractar(string input_str, string search_operarter, out double forward_value, out double back_value)
        {
            int operater_location = input_str.IndexOf(search_operarter);

            #region 始めからある演算子は除去
            // An operator at index 0 is a sign, not an operation, so the next occurrence is
            // sought: "-3-2" uses the '-' at index 2, and "-3" alone gives -1, meaning none.
            if (operater_location == 0)
            {
                int next_index = int.MaxValue;

                for (next_index = 1; next_index < (input_str.Length - search_operarter.Length); next_index++)
                {
                    string comp = input_str.Substring(next_index, search_operarter.Length);
                    if (comp == search_operarter)
                    {
                        operater_location = next_index;//2つ目の演算子の位置，見当たらなかったら-1
                        break;
                    }
                }
                if (next_index == (input_str.Length - search_operarter.Length))
                {
                    operater_location = -1;
                }
            }
            #endregion

            // Index of the operator's last character, which differs from its start for
            // two-character operators such as "<=".
            int ending_operater_location = operater_location + search_operarter.Length - 1;
            string wait_output_str = "";
            double get_forward_value = double.NaN;
            double get_back_value = double.NaN;
            // The operands are kept as they are written, so the caller finds the term in its text.
            string forward_str = "";
            string back_str = "";
            // With no usable operator the result is empty, which is what stops string_operation.
            if (operater_location >= 1)
            {
                // Grows the left operand leftwards from the operator one character at a time.
                for (int i = operater_location - 1; i >= 0; i--)
                {
                    double num_test = 0.0;
                    string term_str = input_str.Substring(i, Math.Abs(operater_location - i));
                    bool isnum_test = double.TryParse(term_str, out num_test);
                    // The scan keeps going while the text parses or starts with '-', so a minus
                    // before the number joins the left operand: in "2-5+7" the left operand of '+'
                    // is "-5".
                    if (!isnum_test && term_str.Substring(0, 1) != "-")
                    {
                        i++;
                        forward_str = input_str.Substring(i, operater_location - i);
                        get_forward_value = double.Parse(forward_str);
                        break;
                    }
                    else if (isnum_test && i == 0)
                    {
                        forward_str = term_str;
                        get_forward_value = double.Parse(term_str);
                        break;
                    }
                }
                // Grows the right operand from just after the operator until the text stops
                // parsing, or takes the rest of the string when it parses to the end.
                for (int i = ending_operater_location + 1; i < input_str.Length; i++)
                {
                    double num_test = 0.0;
                    string term_str = input_str.Substring(ending_operater_location + 1, Math.Abs(ending_operater_location - i));
                    bool isnum_test = double.TryParse(term_str, out num_test);
                    bool isnum_test2 = true;
                    // A lone '-' does not end the right scan, so a negative right operand is read:
                    // in "2*-3" it is "-3".
                    if (term_str.Substring(0, 1) == "-")
                    {
                        if (term_str.Length <= 1)
                        {
                            isnum_test2 = false;
                        }
                    }
                    if (!isnum_test& isnum_test2)
                    {
                        i--;
                        back_str = input_str.Substring(ending_operater_location + 1, Math.Abs(ending_operater_location - i));
                        get_back_value = double.Parse(back_str);
                        break;
                    }
                    else if (isnum_test && i == input_str.Length - 1)
                    {
                        back_str = term_str;
                        get_back_value = double.Parse(term_str);
                        break;
                    }
                }
                wait_output_str = forward_str + search_operarter + back_str;
            }

            forward_value = get_forward_value;
            back_value = get_back_value;
            return wait_output_str;
        }


        /// <summary>
        /// 演算操作
        /// </summary>
        /// <param name="input_str"></param>
        /// <param name="operater"></param>
        /// <returns></returns>
        static public string string_operation(string input_str, string operater)
        {
            string output_str = input_str;
            bool loop_flag = true;
            while (loop_flag)
            {
                // Doubled signs are folded on every pass, so a substituted negative value such as
                // "5--2.0000" becomes "5+2.0000".
                output_str = output_str.Replace("++", "+");
                output_str = output_str.Replace("--", "+");
                output_str = output_str.Replace("+-", "-");
                output_str = output_str.Replace("-+", "-");
                output_str = output_str.Replace("*+", "*");
                output_str = output_str.Replace("/+", "/");

                double forward_value= double.NaN;
                double back_value= double.NaN;
                // The '*' pass also takes '/', whichever comes first.
                string this_operater = operater == "*" && output_str.IndexOf("/") >= 0 && (output_str.IndexOf("*") < 0 || output_str.IndexOf("/") < output_str.IndexOf("*")) ? "/" : operater;
                string before_calc = term_operater_term_extractar(output_str, this_operater, out forward_value, out back_value);

                if (before_calc == "")
                    loop_flag = false;

                if (loop_flag)
                {
                    // Only the single operation is computed, from the parsed values, e.g. "3+2"
                    // for "3.0000+2.0000", and the result is written as "5.0000".
                    var calc_result = Calc<double>(string.Format("{0}{1}{2}", forward_value,this_operater, back_value), forward_value, back_value);
                    string after_calc_str = calc_result.ToString("F4");

                    // A negative left operand took the place of a '-' in the text, so a
                    // non-negative result needs its '+' back: in "2-5+7", "-5+7" becomes
                    // "+2.0000", giving "2+2.0000" and then "4.0000"; without it the text would
                    // read "22.0000".
                    if (forward_value.ToString().Substring(0, 1) == "-" && after_calc_str.Substring(0, 1) != "-")
                    {
                        after_calc_str = "+" + after_calc_str;
                    }
                    // Every copy of the operation's text is replaced, not only the one found.
                    output_str = output_str.Replace(before_calc, after_calc_str);
                }
            }
            return output_str;
        }

        /// <summary>
        /// 計算式の計算前と計算結果
        /// </summary>
        static public T Calc<T>(this string s, params object[] args)
        {
            // s is first used as a format string with args, then evaluated by DataTable.Compute,
            // and the result's text is converted to T; the callers here pass text with no
            // placeholders, so formatting leaves it as it is.
            using (var dt = new System.Data.DataTable())
            {
                s = string.Format(s, args);
                var obj = dt.Compute(s, "");
                var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                return (T)conv.ConvertFromString(obj.ToString());
            }
        }




    }
}
