// Stand-in for the DeltaDNA SDK's singleton base.
namespace DeltaDNA
{
	public class Singleton<T> where T : class, new()
	{
		static T instance;

		public static T Instance { get { return instance ??= new T(); } }
	}
}
