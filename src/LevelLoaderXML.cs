using System.IO;
using System.Xml.Serialization;

/// <summary>Reads a level or balance file with the standard XML serializer.</summary>
public class LevelLoaderXML
{
    private readonly Stream _stream;

    public LevelLoaderXML(Stream stream)
    {
        _stream = stream;
    }

    public T Load<T>()
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(_stream);
    }
}
