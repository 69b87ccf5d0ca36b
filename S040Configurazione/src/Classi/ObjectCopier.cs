using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Copia profonda degli oggetti [Serializable] (istantanea per annullare le modifiche)
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(this T source)
        {
            if (ReferenceEquals(source, null))
                return default(T);

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
