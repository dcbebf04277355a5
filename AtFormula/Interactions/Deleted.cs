/*
 * Event message naming the formula item that was deleted.
 */
namespace AtFormula.Interactions
{
    public class Deleted
    {
        public AtFormulaBase Item { get; private set; }

        public Deleted(AtFormulaBase item)
        {
            Item = item;
        }
    }
}
