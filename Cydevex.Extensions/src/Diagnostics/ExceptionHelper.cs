/*
 * Serializes an exception as UTF-8 JSON, either into a buffer writer or into a caller's
 * Utf8JsonWriter. Each exception becomes an object holding its type, message, optional stack
 * trace, a Members object of its other public instance fields and properties, and its inner
 * exception nested the same way. The buffer overload creates its own writer and hands inner
 * exceptions to the writer overload, so the whole chain lands in one JSON document.
 */
using System.Buffers;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;


namespace Cydevex.Extensions.Diagnostics;

public static class ExceptionHelper
{
    public static JsonWriterOptions DefaultOptions { get; } = new JsonWriterOptions
    {
        Indented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public static void ToUtf8Json(this Exception ex, IBufferWriter<byte> bufferWriter, JsonWriterOptions? writerOptions = default)
    {
        // The writer is disposed when the method returns, after the final Flush.
        using var utf8Writer = new Utf8JsonWriter(bufferWriter, writerOptions ?? DefaultOptions);
        {
            utf8Writer.WriteStartObject();
            utf8Writer.WriteString("ClassName", ex.GetType().ToString());
            utf8Writer.WriteString("Message", ex.Message);


            var stackTrace = ex.StackTrace;
            if (stackTrace != null)
            {
                utf8Writer.WriteString("StackTrace", stackTrace);
            }

            utf8Writer.WritePropertyName("Members");
            utf8Writer.WriteStartObject();

            // Only fields and properties are written; other member kinds returned here, such as
            // methods, are passed over.
            foreach (var m in ex.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m is FieldInfo field)
                {
                    utf8Writer.WritePropertyName(field.Name);
                    ObjectDumper.DumpJson(field.GetValue(ex), field.FieldType, utf8Writer, 1);
                }
                else if (m is PropertyInfo prop)
                {
                    // These three are skipped because they are written as their own entries of
                    // this object, outside Members.
                    if ((prop.Name == "Message") || (prop.Name == "InnerException") || (prop.Name == "StackTrace"))
                    {
                        continue;
                    }

                    utf8Writer.WritePropertyName(prop.Name);
                    ObjectDumper.DumpJson(prop.GetValue(ex), prop.PropertyType, utf8Writer, 1);
                }
            }
            utf8Writer.WriteEndObject();

            var innerException = ex.InnerException;
            if (innerException != null)
            {
                // The nested exception becomes the value of this property through the other
                // overload, which recurses for deeper levels.
                utf8Writer.WritePropertyName("InnerException");
                (innerException).ToUtf8Json(utf8Writer);
            }

            utf8Writer.WriteEndObject();

            utf8Writer.Flush();
        }
    }


    /// <summary>
    /// Writes into an existing writer without disposing it; the caller owns the writer and may
    /// place this object as a property value or array element.
    /// </summary>
    public static void ToUtf8Json(this Exception ex, Utf8JsonWriter utf8Writer)
    {
        utf8Writer.WriteStartObject();
        utf8Writer.WriteString("ClassName", ex.GetType().ToString());
        utf8Writer.WriteString("Message", ex.Message);


        var stackTrace = ex.StackTrace;
        if (stackTrace != null)
        {
            utf8Writer.WriteString("StackTrace", stackTrace);
        }

        utf8Writer.WritePropertyName("Members");
        utf8Writer.WriteStartObject();

        foreach (var m in ex.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public))
        {
            if (m is FieldInfo field)
            {
                utf8Writer.WritePropertyName(field.Name);
                ObjectDumper.DumpJson(field.GetValue(ex), field.FieldType, utf8Writer, 1);
            }
            else if (m is PropertyInfo prop)
            {
                if ((prop.Name == "Message") || (prop.Name == "InnerException") || (prop.Name == "StackTrace"))
                {
                    continue;
                }

                utf8Writer.WritePropertyName(prop.Name);
                ObjectDumper.DumpJson(prop.GetValue(ex), prop.PropertyType, utf8Writer, 1);
            }
        }
        utf8Writer.WriteEndObject();

        var innerException = ex.InnerException;
        if (innerException != null)
        {
            utf8Writer.WritePropertyName("InnerException");
            (innerException).ToUtf8Json(utf8Writer);
        }

        utf8Writer.WriteEndObject();

        utf8Writer.Flush();
    }
}
