/*
 * Builds a tree of name/value nodes, either by hand through Set and the indexer or from any object
 * via Create, and writes it out as JSON text. Create and MakeValueOrJSON recurse: dictionaries
 * become objects keyed by each key's ToString, other enumerables become arrays, plain objects
 * become objects of their public properties, and scalars and strings stay as they are. Serialize
 * walks the tree with WriteJSON, writing brackets when IsArray is set and braces otherwise.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class SimpleJSON
{
    public bool IsArray { get; private set; }

    Dictionary<string, object> values = new Dictionary<string, object>();
    
    public SimpleJSON Set(string name, object value)
    {
        values[name] = value;
        return this;
    }

    /// <summary>
    /// The callback fills a fresh child node, which is then stored as a nested object under name.
    /// </summary>
    public SimpleJSON Set(string name, Action<SimpleJSON> code)
    {
        var child = new SimpleJSON();
        code(child);

        values[name] = child;
        return this;
    }

    public object this[string name]
    {
        get { return values[name]; }
        set
        {
            // Any assignment through the indexer turns the node back into an object, which is why
            // FillFromEnumerable sets IsArray only after its loop.
            this.IsArray = false;

            values[name] = value;
        }
    }

    public string Serialize()
    {
        var buffer = new StringBuilder();
        WriteJSON(this, buffer);

        return buffer.ToString();
    }

    public override string ToString()
    {
        return Serialize();
    }

    public static SimpleJSON Create(object data)
    {
        var simpleJSON = new SimpleJSON();

        // Null input returns null rather than an empty node.
        if (data == null)
        {
            return null;
        }
        else if (data is ValueType || data is string)
        {
            // A bare scalar or string cannot be an object on its own, so it is wrapped under the
            // key data; for example, 5 serializes as {"data":"5"}.
            return new SimpleJSON().Set("data", data);
        }
        else if (data is System.Collections.IDictionary)
        {
            return FillFromDictionary(data as System.Collections.IDictionary);
        }
        else if (data is System.Collections.IEnumerable)
        {
            return FillFromEnumerable(data as System.Collections.IEnumerable);
        }
        else
        {
            // Example: new { A = 1, B = new[] { "x" } } stores A as 1 and B as an array node, and
            // serializes as {"A":"1","B":["x"]}.
            foreach (var p in data.GetType().GetProperties())
            {
                var value = p.GetValue(data, null);
                simpleJSON[p.Name] = MakeValueOrJSON(value);
            }
        }

        return simpleJSON;
    }

    public static object MakeValueOrJSON(object value)
    {
        if (value == null)
        {
            return null;
        }
        else if (value is ValueType || value is string)
        {
            return value;
        }
        else if (value is System.Collections.IDictionary)
        {
            return FillFromDictionary(value as System.Collections.IDictionary);
        }
        else if (value is System.Collections.IEnumerable)
        {
            return FillFromEnumerable(value as System.Collections.IEnumerable);
        }
        else
        {
            return Create(value);
        }
    }

    public static SimpleJSON FillFromDictionary(System.Collections.IDictionary data)
    {
        var simpleJSON = new SimpleJSON();

        foreach (var key in data.Keys)
        {
            simpleJSON[key.ToString()] = MakeValueOrJSON(data[key]);
        }

        return simpleJSON;
    }

    public static SimpleJSON FillFromEnumerable(System.Collections.IEnumerable data)
    {
        var simpleJSON = new SimpleJSON();
        var i = 0;

        foreach (var val in data)
        {
            // Array items are stored under the keys "0", "1" and so on; WriteJSON drops the keys
            // for arrays and writes only the values, in dictionary enumeration order.
            simpleJSON[i.ToString()] = MakeValueOrJSON(val);
            i++;
        }

        simpleJSON.IsArray = true;

        return simpleJSON;
    }

    static void WriteJSON(SimpleJSON simpleJSON, StringBuilder buffer)
    {
        if (simpleJSON.IsArray)
        {
            buffer.Append("[");
        }
        else
        {
            buffer.Append("{");
        }

        var itemIndex = 0;

        foreach (var item in simpleJSON.values)
        {
            // A comma goes before every item except the first.
            if (itemIndex == 0)
            {
                itemIndex++;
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
                // A null value is written as the JSON literal null, unquoted.
                buffer.Append("null ");
            }
            else if (item.Value is SimpleJSON)
            {
                WriteJSON(item.Value as SimpleJSON, buffer);
            }
            else
            {
                // Every other scalar goes through AppendNameOrValue, so numbers and booleans come
                // out quoted as strings.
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

    /// <summary>
    /// Escapes backslash first so later escapes are not doubled; a single quote is escaped as \u0027.
    /// </summary>
    static void AppendNameOrValue(StringBuilder buffer, object p)
    {
        buffer.Append("\"")
            .Append(p == null
                    ? "null "
                    : p.ToString().Replace("\\", @"\\")
                                    .Replace("\"", "\\\"")
                                    .Replace("\t", "\\t")
                                    .Replace("\r", "\\r")
                                    .Replace("\n", "\\n")
                                    .Replace("'", "\\u0027"))
            .Append("\"");
    }
}
