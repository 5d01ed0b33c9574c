/*
 * Builds arrays of label/value pairs for import actions, pairing each ImportTask value with the
 * Japanese label from GetDisplayValue. The arrays keep the order written in the code, so callers
 * receive the values in that order.
 */
using System;
using System.Linq;

namespace Cydevex.Voices.GUI.Model
{
    public static class ImportTaskUtil
    {
        /// <summary>
        /// Returns only three values, in the order SaveOtherName, Keep, Overwrite.
        /// </summary>
        public static Tuple<string,ImportTask>[] GetDataSource()
        {
            return new ImportTask[] {
                ImportTask.SaveOtherName,
                ImportTask.Keep,
                ImportTask.Overwrite,                
            }
                .Select(i => Tuple.Create(i.GetDisplayValue(), i))
                .ToArray();
        }

        /// <summary>
        /// Puts AllEqual and Invalid ahead of the same three values that GetDataSource returns.
        /// </summary>
        public static Tuple<string,ImportTask>[] GetDataSourceEx()
        {
            return new ImportTask[] {
                ImportTask.AllEqual,
                ImportTask.Invalid,
                ImportTask.SaveOtherName,
                ImportTask.Keep,
                ImportTask.Overwrite,
            }
                .Select(i => Tuple.Create(i.GetDisplayValue(), i))
                .ToArray();
        }
    }
    public static class ImportTaskExtention
    {

        public static string GetDisplayValue(this ImportTask t)
        {
            switch (t)
            {
                case ImportTask.AllEqual:
                    return "同一内容のためインポート不用";

                case ImportTask.Invalid:
                    return "非対応形式のためインポート不可";

                case ImportTask.SaveOtherName:
                    return "別名で保存";

                case ImportTask.Keep:
                    return "登録済みを保持";

                case ImportTask.Overwrite:
                    return "インポート中で上書き";

                // Any other value, such as an integer cast to ImportTask that matches no case,
                // gets an empty label instead of an exception.
                default:
                    return "";
            }            
        }
    }
}
