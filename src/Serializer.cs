using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;

using UnityEngine;

/// <summary>
/// Vector2 and Vector3 go through surrogates, because BinaryFormatter otherwise rejects them as
/// non-serializable types.
/// </summary>
public class Serializer{
    /// <summary>
    /// Loads a file and deserializes to an object of type T. If loading fails, returns null.
    /// </summary>
    public static T Load<T>(string filename) where T : class {
        // A missing file, unreadable data or a different stored type all yield null; exceptions
        // are swallowed.
        if (File.Exists(filename)) {
            try {
                using (Stream stream = File.OpenRead(filename)) {
                    var formatter = new BinaryFormatter();

                    // Edit for Vector3s
                    SurrogateSelector surrogateSelector = new SurrogateSelector();
                    Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
                    // Load and Save must register the same surrogates, or saved files will not
                    // read back.
                    surrogateSelector.AddSurrogate(typeof(UnityEngine.Vector3), new StreamingContext(StreamingContextStates.All), v3ss);
                    Vector2SerializationSurrogate v2ss = new Vector2SerializationSurrogate();
                    surrogateSelector.AddSurrogate(typeof(UnityEngine.Vector2), new StreamingContext(StreamingContextStates.All), v2ss);
                    formatter.SurrogateSelector = surrogateSelector;
                    
                    object deserialized = formatter.Deserialize(stream);
                    return deserialized as T;
                }
            }
            catch (Exception) {
            }
        }

        return default(T);
    }

    /// <summary>
    /// Serializes an object of type T in to a file.
    /// </summary>
    public static void Save<T>(string filename, T data) where T : class {
        using (Stream stream = File.OpenWrite(filename)) {
            var formatter = new BinaryFormatter();

            // Edit for Vector3s
            SurrogateSelector surrogateSelector = new SurrogateSelector();
            Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
            surrogateSelector.AddSurrogate(typeof(UnityEngine.Vector3), new StreamingContext(StreamingContextStates.All), v3ss);
            Vector2SerializationSurrogate v2ss = new Vector2SerializationSurrogate();
            surrogateSelector.AddSurrogate(typeof(UnityEngine.Vector2), new StreamingContext(StreamingContextStates.All), v2ss);
            formatter.SurrogateSelector = surrogateSelector;
            
            formatter.Serialize(stream, data);
        }
    }
}

// Serialization surrogate class for Vector3.
sealed class Vector3SerializationSurrogate : ISerializationSurrogate {
    // Method called to serialize a Vector3 object.
    public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
        // The field names x, y and z are the stored format. Renaming them breaks reading of
        // existing saves.
        Vector3 v3 = (Vector3)obj;
        info.AddValue("x", v3.x);
        info.AddValue("y", v3.y);
        info.AddValue("z", v3.z);
    }
 
    // Method called to deserialize a Vector3 object.
    public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
        // Vector3 is a struct, so the edited copy is returned. The formatter uses the returned
        // value.
        Vector3 v3 = (Vector3)obj;
        v3.x = (float)info.GetValue("x", typeof(float));
        v3.y = (float)info.GetValue("y", typeof(float));
        v3.z = (float)info.GetValue("z", typeof(float));
        obj = v3;
        return obj;
    }
}

// Serialization surrogate class for Vector2.
sealed class Vector2SerializationSurrogate : ISerializationSurrogate {
    // Method called to serialize a Vector2 object.
    public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
        // Only x and y are stored.
        Vector2 v3 = (Vector2)obj;
        info.AddValue("x", v3.x);
        info.AddValue("y", v3.y);
    }
 
    // Method called to deserialize a Vector2 object.
    public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
        // Vector2 is a struct, so the edited copy must be returned for the values to take effect.
        Vector2 v2 = (Vector2)obj;
        v2.x = (float)info.GetValue("x", typeof(float));
        v2.y = (float)info.GetValue("y", typeof(float));
        obj = v2;
        return obj;
    }
}
