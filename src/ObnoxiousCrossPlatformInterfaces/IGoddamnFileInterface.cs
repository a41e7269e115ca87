/*
 * Declares a platform service that converts objects to and from text and reads or writes typed
 * files.
 */
namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
	public interface IGoddamnFileInterface
	{
		string SerializeThing<T> (T obj);
		T DeserializeThing<T> (string text);

	    T LoadFileAs<T>(string path);
        void SaveToFile<T>(string path, T obj);

        T LoadAppFileAs<T>(string fileName);
        void SaveToAppFile<T>(string fileName, T obj);
	}
}
