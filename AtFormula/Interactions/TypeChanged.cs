/*
 * Event message naming the formula item whose type changed.
 */
namespace AtFormula.Interactions
{
    public class TypeChanged
    {
        public AtFormulaBase Item { get; private set; }

        public TypeChanged(AtFormulaBase item)
        {
            Item = item;
        }
    }
}
