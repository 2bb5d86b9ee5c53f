/*
 * Result for one imported key: its name, flags and error text.
 */
namespace FenvaRen
{
    public struct ImportKeyInfo
    {
        public string name;
        public bool testbefore;
        public bool success;
        public bool nopwprovided;
        public string errmsg;
    }
}
