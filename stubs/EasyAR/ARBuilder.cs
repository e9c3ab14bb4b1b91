// Stand-in for the EasyAR SDK's builder. The key passed to InitializeEasyAR is a licence that
// nothing here can verify, so EasyBuild always fails; the key is only kept.
namespace EasyAR
{
    public class ARBuilder
    {
        private static readonly ARBuilder instance = new ARBuilder();

        public static ARBuilder Instance
        {
            get { return instance; }
        }

        public string Key { get; private set; }

        public void InitializeEasyAR(string key)
        {
            Key = key;
        }

        public bool EasyBuild()
        {
            return false;
        }
    }
}
