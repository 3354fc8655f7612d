/*
 * Declares the single operation that produces a script from a Config.
 */
namespace DataScripterLibrary
{
    public interface IScripter
    {
        void Script(Config config);
    }
}
