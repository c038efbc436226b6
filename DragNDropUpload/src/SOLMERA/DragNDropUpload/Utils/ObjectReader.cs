/*
 * Reads instance field values of an object by field name through reflection, private fields
 * included. The FieldInfo table is static, so each closed type T gets one table, filled by the
 * first reader constructed and reused by every later one; the extension method GetObjectReader
 * wraps any value in a reader.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class ObjectReader<T>
    {
        private object data;
        private static Type type = typeof(T);
        private static Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();

        public ObjectReader(T obj)
        {
            this.data = obj;

            this.InitializeFields();
        }

        private void InitializeFields()
        {
            // The lock keeps two first readers of the same T from filling the table twice, which
            // would throw on the duplicate Add.
            lock (fields)
            {
                if (fields.Count == 0)
                {
                    var fiArr = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

                    foreach (var fi in fiArr)
                    {
                        fields.Add(fi.Name, fi);
                    }
                }
            }
        }

        public string GetStringField(string fldName)
        {
            var value = GetFieldValue(fldName);
            return value == null ? null : value.ToString();
        }

        private object GetFieldValue(string fldName)
        {
            // An unknown field name throws KeyNotFoundException here.
            var fld = fields[fldName];
            return fld.GetValue(this.data);
        }
    }

    public static class ObjectReaderFactory
    {
        public static ObjectReader<T> GetObjectReader<T>(this T instance)
        {
            return new ObjectReader<T>(instance);
        }
    }

}
