/*
 * Native library names for the DllImport declarations; "__Internal" binds to symbols linked into
 * the app itself, the iOS path.
 */
namespace DalteTor.Net.Interop
{
    class DllNames
    {
        public const string MANAGER_DLL_NAME = "DaltetorManager";
        public const string METADATA_DECODER_DLL_NAME = "DALTETOR_SDK_Metadata";
        public const string INTERNAL_DLL_NAME = "__Internal";
    }
}
