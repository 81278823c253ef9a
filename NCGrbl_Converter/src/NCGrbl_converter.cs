/*
 * Expands an NC program that uses macro variables (#n), WHILE/DO/END loops, IF with GOTO or THEN,
 * and GOTO into plain lines, and writes them to "<name>_result.nc" in the output folder. Main
 * reads the file as a header-less CSV, joins each row back into one line, strips parenthesised
 * comments and spaces, and rewrites bare numbers to four decimals. It then walks that list with an
 * index that control lines move, storing assignments in the static variable table and emitting
 * other lines with their variables replaced by values. The three static arrays are shared state:
 * Main resets them before a run, and variable_to_num, which string_to_num.string_calc also calls,
 * reads the table.
 */
using Atsumic_tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Algorithms;


namespace NCGrbl_Converter
{
    public class NCGrbl_converter
    {
        /// <summary>
        /// Macro variable values indexed by the number after '#', held as text in "F4" form such as
        /// "3.0000"; assignments write it and variable_to_num reads it, so a variable number must
        /// lie in 0 to 9999.
        /// </summary>
        static string[] this_file_variable_num = new string[10000];
        /// <summary>
        /// Line index of the WHILE for each DO number, so DO numbers must lie in 0 to 3.
        /// </summary>
        static int[] while_start = new int[4];
        /// <summary>
        /// Loop condition for each DO number, already rewritten to symbolic operators, kept so that
        /// the matching END can test it again.
        /// </summary>
        static string[] while_conditional_expression = new string[4];


        /// <summary>
        /// Runs one conversion; the settings object carries the input path and output folder and
        /// receives the file name.
        /// </summary>
        [STAThread]
        public static void Main(Algorithms.analyze_props this_prop)
        {
            /*システム変数を初期化*/
            for (int ccn = 0; ccn < this_file_variable_num.Length - 1; ccn++)
            {
                this_file_variable_num[ccn] = 0.ToString();
            }

            for (int ccn = 0; ccn < while_start.Length - 1; ccn++)
            {
                while_start[ccn] = 0;
            }

            for (int ccn = 0; ccn < while_conditional_expression.Length - 1; ccn++)
            {
                while_conditional_expression[ccn] = 0.ToString();
            }

            string nc_file = this_prop.analize_file_path;
            // The output is named after this, so "part.nc" yields "part_result.nc".
            this_prop.file_name = Path.GetFileNameWithoutExtension(this_prop.analize_file_path);

            bool debug_sele = false;
            bool connect_mode = false;
            // An empty path ends the conversion with no output file.
            if (nc_file == "")
            {
                return;
            }
            else
            {
                List<string> str_line_data_list = new List<string>();
                #region ヘッダー無しのCSVをDataTableに
                DataTable dt = CSV_DataTable_tools.csv_to_datatable(nc_file, debug_sele);
                #endregion

                #region 各行ごとに加工
                foreach (DataRow dr in dt.Rows)
                {
                    string str_line_data = "";
                    //ループで全列にアクセス
                    foreach (DataColumn dc in dt.Columns)
                    {
                        int column_id = dt.Columns.IndexOf(dc);
                        // Columns are concatenated with nothing between them, so whatever
                        // separated them in the file is dropped from the line.
                        str_line_data = str_line_data + dr[column_id];
                    }

                    // connect_mode stays false in this method, so comments are always removed.
                    if (!connect_mode)
                    {
                        #region コメント文を削除 
                        if (str_line_data.Contains("("))
                        {
                            // Everything from the first '(' to the last ')' goes, e.g.
                            // "G01X5(CUT)" has '(' at 5 and ')' at 9, so the five characters
                            // "(CUT)" are removed, leaving "G01X5".
                            int str_start_index = str_line_data.IndexOf("(");
                            int str_end_index = str_line_data.LastIndexOf(")");
                            string need_remove_str = str_line_data.Substring(str_start_index, str_end_index + 1 - str_start_index);
                            str_line_data = str_line_data.Replace(need_remove_str, "");
                        }
                        #endregion
                    }

                    // Lines left empty are dropped, so later jump targets are indexes into this
                    // cleaned list rather than into the file.
                    if (str_line_data == "")
                    {
                        continue;
                    }

                    //空白文字削除
                    str_line_data = str_line_data.Replace(" ", "");

                    // Spaces are removed before storing, since END, GOTO and N-number lookups
                    // later compare whole lines exactly, e.g. "END1" or "N20".
                    str_line_data_list.Add(str_line_data);
                }
                #endregion


                #region 小数点他桁入力
                // Rewrites each standalone number to four decimals so that later arithmetic and
                // substitution see uniform text.
                for (int line_num = 0; line_num < str_line_data_list.Count; line_num++)
                {
                    string str = str_line_data_list[line_num];
                    int line_length = str.Length;

                    // Scans from the last character leftwards; one-character lines are left as
                    // they are.
                    for (int column_num = line_length - 1; column_num > 0;column_num--)
                    {
                        if (line_length <= 1)
                        {
                            break;
                        }

                        double num_dummy = double.NaN;
                        string str_search = str.Substring(column_num, 1);
                        bool isnum = double.TryParse(str_search, out num_dummy);

                        string str_fragment = "";
                        string after_num_str = "";


                        if (isnum)
                        {
                            // From a digit, the run grows leftwards one character at a time while
                            // it still parses as a number.
                            int column_num_next_substring = column_num;
                            bool search_num = true;
                            while (search_num)
                            {
                                column_num_next_substring--;
                                string str_2 = str.Substring(column_num_next_substring, System.Math.Abs(column_num_next_substring - column_num) + 1);
                                bool isnum_2 = double.TryParse(str_2, out num_dummy);

                                // A sign or operator ends the run, so in "X-5" only "5" is taken
                                // and the minus stays in front of the result.
                                if (System.Text.RegularExpressions.Regex.IsMatch(str_2, @"\+") || System.Text.RegularExpressions.Regex.IsMatch(str_2, @"\-")
                                    || System.Text.RegularExpressions.Regex.IsMatch(str_2, @"\*") || System.Text.RegularExpressions.Regex.IsMatch(str_2, @"\/"))
                                {
                                    isnum_2 = false;
                                }

                                if (!isnum_2 || column_num_next_substring < 0)
                                {
                                    if (column_num_next_substring >= 0)
                                    {
                                        string last_str = str.Substring(column_num_next_substring, 1);
                                        // A run directly after '#', G, N, O, M, D, H, P or '.' is
                                        // left untouched, so "#5", "G01", "N20" and "DO1" keep
                                        // their form; the for loop then moves one place left.
                                        bool match_target_pattern_1 = System.Text.RegularExpressions.Regex.IsMatch(last_str, @"(#|[GNOMDHP])");
                                        bool match_target_pattern_2 = System.Text.RegularExpressions.Regex.IsMatch(last_str, @"\.");
                                        if (match_target_pattern_1 || match_target_pattern_2)
                                        {
                                            break;
                                        }
                                    }

                                    search_num = false;
                                    // The run starts one past the character that stopped it. For
                                    // "X10" the run is "10" at index 1, becoming "X10.0000"; for
                                    // "X1.5" it is "1.5", becoming "X1.5000".
                                    column_num_next_substring++;
                                    str_fragment = str.Substring(column_num_next_substring, System.Math.Abs(column_num_next_substring - column_num) + 1);
                                    double next_double = double.Parse(str_fragment);
                                    after_num_str = next_double.ToString("F4");


                                    string insert_str = "";
                                    StringBuilder sb = new StringBuilder();
                                    sb.Append(str);
                                    sb.Remove(column_num_next_substring, System.Math.Abs(column_num_next_substring - column_num) + 1);
                                    sb.Insert(column_num_next_substring, after_num_str);
                                    insert_str = sb.ToString();

                                    // Scanning resumes just left of the replaced run, so the
                                    // inserted text is not scanned again.
                                    column_num = column_num_next_substring;
                                    str = insert_str;

                                    break;
                                }
                            }
                        }
                    }
                    str_line_data_list[line_num] = str;
                }

                #endregion


                List<string> str_line_list = new List<string>();
                // lcb acts as the program counter. A jump sets lcb to the target index and the
                // lcb++ of this for loop then runs the line after it, so a GOTO to the line "N10"
                // at index 4 continues with index 5 and the N10 line itself is not output.
                for (int lcb = 0; lcb < str_line_data_list.Count; lcb++)
                {
                    string now_line = str_line_data_list[lcb];
                    // This loop runs once per line, except that IF ... THEN passes back around it
                    // with the text after THEN.
                    while (true)
                    {
                        #region　先に制御無し
                        // A line with none of '#', WHILE, END, GOTO or IF is copied unchanged; any
                        // line with IF always goes on to be evaluated.
                        bool control_sentence_flag = false;
                        if (now_line.Contains("#") == false && now_line.Contains("WHILE") == false
                            && now_line.Contains("END") == false && now_line.Contains("GOTO") == false
                            && now_line.Contains("IF") == false
                            )
                        {
                            control_sentence_flag = true;
                        }
                        if (control_sentence_flag)
                        {
                            str_line_list.Add(now_line);
                            if (debug_sele)
                            {
                                Console.WriteLine(lcb.ToString("F4") + " " + now_line + ", " + now_line);
                            }
                            break;
                        }
                        #endregion


                        if (now_line.Contains("WHILE"))
                        {
                            #region WHLILE
                            // In "WHILE[#1LT#2]DO1" the text after "DO" is "1", the loop number.
                            string[] sp = now_line.Split(new string[] { "DO" }, StringSplitOptions.None);
                            int repeat_number = int.Parse(sp[1]);
                            // END jumps back to this index, and lcb++ resumes at the first body
                            // line. The condition is tested here first and again at END.
                            while_start[repeat_number] = lcb;

                            // The condition lies between the first '[' and the last ']', so inner
                            // brackets stay: "WHILE[[#1+#2]LT#3]DO1" gives "[#1+#2]LT#3", which
                            // the replacements below turn into "(#1+#2)<#3".
                            int braket_start_index0 = braket_start_index(now_line) + 1;
                            int braket_last_index0 = braket_last_index(now_line);
                            int substring_length = braket_last_index0 - braket_start_index0;
                            string due_ex_str = now_line.Substring(braket_start_index0, substring_length);
                            due_ex_str = due_ex_str.Replace("EQ", "==");
                            due_ex_str = due_ex_str.Replace("NE", "!=");
                            due_ex_str = due_ex_str.Replace("LT", "<");
                            due_ex_str = due_ex_str.Replace("LE", "<=");
                            due_ex_str = due_ex_str.Replace("GT", ">");
                            due_ex_str = due_ex_str.Replace("GE", ">=");
                            // XOR is replaced before OR, otherwise the OR inside XOR would leave
                            // "X|".
                            due_ex_str = due_ex_str.Replace("XOR", "^");
                            due_ex_str = due_ex_str.Replace("OR", "|");
                            due_ex_str = due_ex_str.Replace("AND", "&");
                            due_ex_str = due_ex_str.Replace("[", "(");
                            due_ex_str = due_ex_str.Replace("]", ")");
                            while_conditional_expression[repeat_number] = due_ex_str;
                            // False at entry: execution goes on after the matching ENDn.
                            if (!string_to_num.string_conditional_exp_calc(due_ex_str.Contains("#") ? variable_to_num(due_ex_str) : due_ex_str))
                            {
                                // This needs an exact "ENDn" line, which the earlier space removal
                                // makes of text such as "END 1".
                                lcb = str_line_data_list.IndexOf("END" + repeat_number, lcb);
                            }
                            break;
                            #endregion
                        }
                        else if (now_line.Contains("IF"))
                        {
                            #region IF
                            #region 条件式を取り出す
                            int braket_start_index0 = braket_start_index(now_line) + 1;
                            int braket_last_index0 = braket_last_index(now_line);
                            int substring_length = braket_last_index0 - braket_start_index0;
                            string due_ex_str = now_line.Substring(braket_start_index0, substring_length);
                            due_ex_str = due_ex_str.Replace("EQ", "==");
                            due_ex_str = due_ex_str.Replace("NE", "!=");
                            due_ex_str = due_ex_str.Replace("LT", "<");
                            due_ex_str = due_ex_str.Replace("LE", "<=");
                            due_ex_str = due_ex_str.Replace("GT", ">");
                            due_ex_str = due_ex_str.Replace("GE", ">=");
                            due_ex_str = due_ex_str.Replace("XOR", "^");
                            due_ex_str = due_ex_str.Replace("OR", "|");
                            due_ex_str = due_ex_str.Replace("AND", "&");
                            due_ex_str = due_ex_str.Replace("[", "(");
                            due_ex_str = due_ex_str.Replace("]", ")");

                            if (due_ex_str.Contains("#"))
                            {
                                due_ex_str = variable_to_num(due_ex_str);
                            }

                            bool conditional_statement_result = string_to_num.string_conditional_exp_calc(due_ex_str);
                            // A false condition emits nothing for the IF line, and execution
                            // continues with the next line.
                            if (!conditional_statement_result)
                            {
                                break;
                            }
                            #endregion

                            if (now_line.Contains("GOTO"))
                            {
                                #region GOTO
                                int goto_num_index = now_line.IndexOf("GOTO");
                                // For "IF[#1GT#2]GOTO20" this builds "N20", and the loop below
                                // takes the first line equal to it.
                                string goto_ln_str = "N" + now_line.Substring(goto_num_index + 4, now_line.Length - (goto_num_index + 4));
                                int goto_ln_num = 0;
                                foreach (string str in str_line_data_list)
                                {
                                    if (str == goto_ln_str)
                                    {
                                        goto_ln_num = str_line_data_list.IndexOf(str);
                                        break;
                                    }
                                }

                                lcb = goto_ln_num;

                                #endregion
                                break;
                            }
                            else
                            {
                                #region THEN以下へ
                                int then_num_index = now_line.IndexOf("THEN");
                                // For "IF[#1EQ#2]THEN#3=#4" the remainder "#3=#4" becomes the
                                // current line and is classified again from the top.
                                string insert_next_substring = now_line.Substring(then_num_index + 4, now_line.Length - (then_num_index + 4));
                                now_line = insert_next_substring;
                                continue;
                                #endregion
                            }
                        }
                        #endregion
                        
                        if (now_line.Contains("END"))
                        {
                            #region WHILEのEND
                            // For "END1" the stored condition of loop 1 is tested with the current
                            // variables; when true, lcb goes back to the WHILE line so that lcb++
                            // re-enters the body without running the WHILE line again, and when
                            // false execution goes on past END.
                            int row_num = int.Parse(now_line.Replace("END", ""));

                            string str = while_conditional_expression[row_num];
                            if (str.Contains("#"))
                            {
                                str = variable_to_num(str);
                            }


                            bool result = string_to_num.string_conditional_exp_calc(str);

                            if (result)
                            {
                                lcb = while_start[row_num];
                            }
                            #endregion
                        }
                        else if (now_line.Contains("GOTO"))
                        {
                            #region 全体のGOTO
                            // For "GOTO20" the target is the line that reads exactly "N20".
                            int raw_goto_data = int.Parse(now_line.Replace("GOTO", ""));

                            for (int i = 0; i < str_line_data_list.Count; i++)
                            {
                                string test_goto_line_str = str_line_data_list[i];
                                if (test_goto_line_str == "N" + raw_goto_data.ToString())
                                {
                                    lcb = i;
                                    break;
                                }
                            }

                        #endregion
                        }
                        else if (now_line.Contains("="))
                        {
                            #region 演算式
                            string[] sp = now_line.Split('=');
                            // With numbers rewritten as above, "#3=[#1+2]*2" gives target 3 and
                            // cal_str "[#1+2.0000]*2.0000"; bracket groups are reduced from the
                            // innermost outwards until none remain.
                            int set_num = int.Parse(sp[0].Replace("#", ""));
                            string cal_str = sp[1];
                            #region 四則演算
                            int repeat_num = string_to_num.string_word_count(cal_str, "[");
                            while (repeat_num > 0)
                            {
                                #region "["から対の"]"までを実行する
                                string substring_cal_str = "";
                                // Each character gets the bracket depth after it is read: '['
                                // takes the new depth and ']' the depth outside it, so for
                                // "[[#1+1]*2]" the inner "[#1+1" is at depth 2 and its ']' at
                                // depth 1.
                                int[] level = new int[cal_str.Length];
                                int nest = 0;

                                for (int nest_chenk = 0; nest_chenk < cal_str.Length; nest_chenk++)
                                {
                                    string test_str = cal_str.Substring(nest_chenk, 1);
                                    if (test_str == "[")
                                    {
                                        nest++;
                                    }
                                    if (test_str == "]")
                                    {
                                        nest--;
                                    }
                                    level[nest_chenk] = nest;
                                }
                                int max_num = level.Max();


                                bool activate_flag = false;
                                bool deactivate_flag = false;
                                int i3 = 0;
                                // The first run at maximum depth is copied, and ']' is added by
                                // hand because its own level is one lower; this yields the
                                // innermost group, e.g. "[#1+1]".
                                while (!deactivate_flag)
                                {
                                    if (level[i3] == max_num)
                                    {
                                        //when add extract string
                                        activate_flag = true;
                                    }
                                    else if (activate_flag && level[i3] != max_num)
                                    {
                                        deactivate_flag = true;
                                        substring_cal_str = substring_cal_str + "]";
                                        break;
                                    }

                                    if (activate_flag)
                                    {
                                        substring_cal_str = substring_cal_str + cal_str.Substring(i3, 1);
                                    }
                                    i3++;
                                }
                                #endregion


                                #region NC関数演算の場合は対応する演算を行う
                                string func_str = "";
                                // ATAN is tried before TAN, since "TAN[...]" is also found inside
                                // "ATAN[...]".
                                string[] NC_function = new string[] { "SQRT", "ABS", "SIN", "COS", "ATAN", "TAN", "FIX", "FUP" };
                                bool function_use = false;
                                foreach (string function in NC_function)
                                {
                                    string func_str_plus = function + substring_cal_str;
                                    if (cal_str.Contains(func_str_plus))
                                    {
                                        // The function name and its group are replaced together by
                                        // the result, e.g. "SIN[30.0000]" becomes "0.5000".
                                        func_str = string_to_num.NC_function_calcatoer(substring_cal_str, function);
                                        cal_str = cal_str.Replace(func_str_plus, func_str);
                                        function_use = true;
                                    }
                                }
                                #endregion


                                #region 四則演算のみの場合
                                if (!function_use)
                                {
                                    // A plain group is evaluated without brackets and each copy of
                                    // it in cal_str is replaced by the result, e.g. "[#1+2.0000]"
                                    // with #1 at "3.0000" becomes "5.0000".
                                    string remove_str = substring_cal_str.Replace("[", "");
                                    remove_str = remove_str.Replace("]", "");

                                    func_str = string_to_num.string_calc(remove_str);
                                    cal_str = cal_str.Replace(substring_cal_str, func_str);
                                }
                                #endregion

                                repeat_num = string_to_num.string_word_count(cal_str, "[");
                            }


                            // With no brackets left the whole side is evaluated, e.g.
                            // "5.0000*2.0000" gives "10.0000", which is stored as text.
                            cal_str = string_to_num.string_calc(cal_str);
                            #endregion
                            double set_value = double.Parse(cal_str);
                            this_file_variable_num[set_num] = set_value.ToString("F4");

                            #endregion
                        }
                        else
                        {
                            #region 通常の文章
                            // Any other line is emitted with its variables replaced, e.g. "G01X#1"
                            // with #1 at "3.0000" gives "G01X3.0000", which the output step later
                            // trims to "G01X3".
                            string command_line_str = variable_to_num(now_line);

                            str_line_list.Add(command_line_str);

                            if (debug_sele)
                            {
                                Console.WriteLine(lcb.ToString("F4") + " " + now_line + ", " + command_line_str);
                            }
                            #endregion
                        }
                        break;
                    }

                }

                #region  アウトプット
                System.Data.DataTable outpput_data_table = new System.Data.DataTable();
                // A single-column table, with one row per output line.
                outpput_data_table.Columns.Add();

                foreach (string outline in str_line_list)
                {
                    DataRow wdr = outpput_data_table.NewRow();

                    // ".0000" is stripped from every output line, so whole values print as
                    // integers, for example "X10.0000" becomes "X10". Only a bare M3 becomes
                    // "M03 ", so M30 stays.
                    string outline_puls = Regex.Replace(outline, @"M3(?!\d)", "M03 ");
                    outline_puls = outline_puls.Replace(".0000", "");

                    wdr[0] = outline_puls;
                    outpput_data_table.Rows.Add(wdr);
                }

                string output_str = Path.Combine(this_prop.output_folder_path, this_prop.file_name + "_result.nc");
                CSV_DataTable_tools.ConvertDataTableToCsv(outpput_data_table, output_str, false, false);
                #endregion
            }
        }

        /// <summary>
        /// Replaces each "#n" in a line by the current value of variable n from the table, keeping
        /// the text around it. For "G01X#1Y#2" with #1 at "3.0000" and #2 at "4.5000", the text
        /// before the first '#' is kept, "1Y" splits into number 1 and tail "Y", and "2" gives
        /// number 2 with an empty tail, so the result is "G01X3.0000Y4.5000".
        /// </summary>
        public static string variable_to_num(string now_line)
        {
            string[] now_line_spread = now_line.Split('#');
            int spread_string_find_a_number = 0; //文字列中の"#"の個数
            int[] find_a_number_list;
            string insert_str = "";
            int search_index = 0;

            int all_numbarays = now_line.Replace("#", "").Length;
            spread_string_find_a_number = now_line.Length - all_numbarays;

            find_a_number_list = new int[spread_string_find_a_number];

            for (int i = 0; i < (spread_string_find_a_number); i++)
            {
                string variebol_num = "";


                int i2 = now_line.IndexOf("#", search_index); //"#"の位置を図る

                if (i == 0 && i2 != 0)
                {
                    string before_num = now_line.Substring(0, i2);
                    insert_str = before_num;
                }

                bool find_num = true;
                if (i2 < 0)
                {
                    find_num = false;
                }
                else
                {
                    i2++;
                }

                int serach_index = i2 + 1;
                // Grows the digit run after '#' until it stops parsing as an integer; search_index
                // ends just past the last digit.
                while (find_num && serach_index <= now_line.Length)
                {
                    int n = 0;
                    string substr = now_line.Substring(i2, serach_index - i2);
                    bool isnum = int.TryParse(substr, out n);
                    if (isnum)
                    {
                        serach_index++;
                    }
                    else
                    {
                        serach_index--;
                        substr = now_line.Substring(i2, serach_index - i2);
                        find_num = false;
                    }
                    search_index = serach_index;
                }

                // When the digits reach the end of the line the scan overshoots by one, so it is
                // pulled back to the length.
                if (search_index > now_line.Length)
                {
                    search_index = now_line.Length;
                }

                //分割リストの各要素の解析
                int i3 = now_line.IndexOf("#", search_index);//次のポインタをさす
                // With no later '#', the piece runs to the end of the line.
                if (i3 < 0)
                {
                    i3 = now_line.Length;
                }

                variebol_num = now_line.Substring(i2, i3 - i2);

                #region symbol_db解析
                int? head_num = string_to_num.string_head_to_num(variebol_num);
                string head_value = "";
                if (head_num.HasValue)
                {
                    head_value = this_file_variable_num[head_num.Value];
                }
                string end_message = "";

                if (head_num.HasValue)
                {
                    // The tail after the variable's digits, such as "Y" or "+2.0000", is appended
                    // after the value.
                    int hd_length = string_to_num.string_head_to_num_Length(variebol_num);
                    end_message = variebol_num.Substring(hd_length, variebol_num.Length - hd_length);
                }


                string insert_data = "";
                //resultから出たヘッダー整数をNC変数から検索
                if (head_num.HasValue)
                {
                    insert_data = insert_data + head_value;
                }
                //末尾のメッセージを付け加え挿入部分の完成
                insert_data = insert_data + end_message;

                if (!head_num.HasValue)
                {
                    insert_data = variebol_num;
                }

                #endregion
                insert_str = insert_str + insert_data;

            }
            return insert_str;
        }

        /// <summary>
        /// The first '[' and the last ']' are used so that inner brackets stay inside the extracted
        /// condition.
        /// </summary>
        static private int braket_last_index(string input_str)
        {
            return input_str.LastIndexOf("]");
        }
        static private int braket_start_index(string input_str)
        {
            return input_str.IndexOf("[");
        }
    }
}
