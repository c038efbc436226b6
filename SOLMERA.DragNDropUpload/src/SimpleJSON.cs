/*
 * Minimal JSON builder and writer. Values are stored by name, and nested SimpleJSON instances form
 * objects and arrays that Serialize walks recursively into a string. Create and MakeValueOrJSON
 * turn arbitrary .NET objects into this tree: dictionaries become objects, other enumerables
 * become arrays keyed "0", "1" and so on, and any other object becomes an object of its public
 * properties. Every non-null scalar is written as a quoted string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class SimpleJSON
{
    private Dictionary<string, object> values = new Dictionary<string, object>();
    /// <summary>
    /// When true, WriteJSON writes the values in brackets and drops their keys.
    /// </summary>
    public bool IsArray { get; private set; }

    public SimpleJSON Set(string name, object value)
    {
        values[name] = value;
        return this;
    }

    public SimpleJSON Set(string name, Action<SimpleJSON> code)
    {
        var obj = new SimpleJSON();
        code(obj);

        values[name] = obj;

        return this;
    }

    public object this[string name]
    {
        get { return values[name]; }
        // Any write through the indexer turns the instance back into an object.
        set
        {
            IsArray = false;
            values[name] = value;
        }
    }

    public string Serialize()
    {
        var buf = new StringBuilder();
        WriteJSON(this, buf);

        return buf.ToString();
    }

    public override string ToString()
    {
        return Serialize();
    }

    /// <summary>
    /// A scalar or string is wrapped as {"data": value}, and a null input returns null rather than
    /// an empty object.
    /// </summary>
    public static SimpleJSON Create(object data)
    {
        var result = new SimpleJSON();

        if (data == null)
        {
            return null;
        }

        if (data is ValueType || data is String) 
        {
            return new SimpleJSON().Set("data", data);
        }

        if (data is IDictionary)
        {
            return FillFromDictionary(data as IDictionary);
        }
        
        if (data is IEnumerable)
        {
            return FillFromEnumerable(data as IEnumerable);
        }

        // Any other object is read through its public properties, and each one is converted
        // recursively by MakeValueOrJSON.
        foreach (var prop in data.GetType().GetProperties())
        {
            var val = prop.GetValue(data, null);
            result[prop.Name] = MakeValueOrJSON(val);
        }

        return result; 
    }

    public static object MakeValueOrJSON(object value)
    {
        if (value == null)
        {
            return null;
        }

        // Scalars are kept as they are here. WriteJSON quotes them later, so 42 becomes "42" and
        // true becomes "True".
        if (value is ValueType || value is String)
        {
            return value;
        }

        if (value is IDictionary)
        {
            return FillFromDictionary(value as IDictionary);
        }

        if (value is IEnumerable)
        {
            return FillFromEnumerable(value as IEnumerable);
        }

        return Create(value);
    }

    public static SimpleJSON FillFromDictionary(IDictionary data)
    {
        var result = new SimpleJSON();
        foreach (var key in data.Keys)
        {
            result[key.ToString()] = MakeValueOrJSON(data[key]);
        }

        return result; 
    }

    public static SimpleJSON FillFromEnumerable(IEnumerable data)
    {
        var result = new SimpleJSON();

        int i = 0;
        foreach (var item in data)
        {
            result[i.ToString()] = MakeValueOrJSON(item);
            i++;
        }

        // Set after the loop because each indexer assignment above resets IsArray to false. A list
        // [a, b] is stored under keys "0" and "1" and written as ["a","b"].
        result.IsArray = true;

        return result; 
    }

    static void WriteJSON(SimpleJSON simpleJSON, StringBuilder buffer)
    {
        if (simpleJSON.IsArray)
        {
            buffer.Append ("[");
        }
        else
        {
            buffer.Append("{");
        }

        var isFirst = true;
        foreach (var item in simpleJSON.values)
        {
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                buffer.Append(",");
            }

            if (!simpleJSON.IsArray)
            {
                AppendNameOrValue(buffer, item.Key);
                buffer.Append(":");
            }

            if (item.Value == null)
            {
                // The literal null is written with a trailing space, which JSON accepts as
                // whitespace.
                buffer.Append("null ");
            }
            else if (item.Value is SimpleJSON)
            {
                WriteJSON(item.Value as SimpleJSON, buffer);
            }
            else
            {
                AppendNameOrValue(buffer, item.Value);
            }
        }

        if (simpleJSON.IsArray)
        {
            buffer.Append("]");
        }
        else
        {
            buffer.Append("}");
        }
    }

    private static void AppendNameOrValue(StringBuilder buffer, object p)
    {
        buffer.Append("\"")
            .Append(
                p == null 
                ? "null " 
                : p.ToString()
                    .Replace("\\",@"\\")
                    .Replace("\"", @"\""")
                    .Replace("\t", @"\t")
                    .Replace("\r", @"\r")
                    .Replace("\n", @"\n")
                    .Replace("'", @"\u0027")
            )
            .Append("\"");
    }
}
