/*
 * Turns each row of a DataTable into a new T by copying cell values into public properties whose
 * names equal the column names. Properties are read once per call, and an empty table yields an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// DataTable 擴充方法
    /// </summary>
    public static class DTExtension
    {
        /// <summary>
        /// 轉換成 List
        /// </summary>
        /// <typeparam name="T">型別</typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> List<T>(this DataTable dt)
        {
            List<T> list = new List<T>();
            var properties = new List<PropertyInfo>(typeof(T).GetProperties());
            foreach (DataRow dr in dt.Rows)
            {
                var model = Activator.CreateInstance<T>();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // The match is exact and case-sensitive, and columns with no such property are
                    // ignored.
                    PropertyInfo info = properties.Find(
                        p => p.Name == dt.Columns[i].ColumnName);
                    if (info != null)
                    {
                        // DBNull cells are skipped, so the property keeps whatever value T's
                        // constructor gave it.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            info.SetValue(model, dr[i], null);
                        }
                    }
                }

                list.Add(model);
            }
            return list;
        }
    }
}
