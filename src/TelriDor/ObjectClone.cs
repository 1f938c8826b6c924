/*
 * Deep-copies an object by writing it to a memory stream with BinaryFormatter and reading it back.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
namespace TelriDor {
    [Serializable]
    public static class ObjectClone
    {
        public static T Clone<T>(this T model) where T : IObjectClone
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            using (var Stream = new MemoryStream())
            {
                IFormatter formatter=new BinaryFormatter();
                formatter.Serialize(Stream, model);
                // Rewinds the stream so deserialization reads from the start.
                Stream.Position = 0;
                return (T)formatter.Deserialize(Stream);
            }
        }
    }
}
