/*
 * Reads instance fields, public or not, from an object by name through reflection. Field metadata
 * is cached in a static dictionary for each closed type T and filled on the first construction.
 * GetObjectReader takes T from the static type of the expression it is called on, not from the
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SOLMERA.DragNDropUpload.Utils
{
    /// <summary>
    /// Used helper calls to get some non-public information from objects
    /// </summary>
    public class ObjectReader<T>
    {
        private object data;
        private static Type type = typeof(T);
        static Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();

        public ObjectReader(T obj)
        {
            data = obj;
            InitializeFields();
        }

        private void InitializeFields()
        {
            lock (fields)
            {
                if (fields.Count == 0)
                {
                    // GetFields does not return private fields declared on base classes of T, so
                    // only T's own fields and inherited non-private ones can be looked up.
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    {
                        fields.Add(field.Name, field);
                    }
                }
            }
        }

        public string GetStringField(string fldName)
        {
            var val = GetFieldValue(fldName);
            return val == null ? null : val.ToString();
        }

        private object GetFieldValue(string fldName)
        {
            // An unknown name throws KeyNotFoundException.
            return fields[fldName].GetValue(data);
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
