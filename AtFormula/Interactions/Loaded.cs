/*
 * Load message; Item reads the current AtFormula.Instance on every access.
 */
namespace AtFormula.Interactions
{
    public class Loaded
    {
        public AtFormula Item => AtFormula.Instance;
    }
}
