/*
 * Event message for an item whose id changed; PrevId stays null when the caller omits it.
 */
namespace AtFormula.Interactions
{
    public class IdChanged
    {
        public AtFormulaBase Item { get; private set; }
        public string PrevId { get; private set; }

        public IdChanged(AtFormulaBase item, string prevId = null)
        {
            Item = item;
            PrevId = prevId;
        }
    }
}
