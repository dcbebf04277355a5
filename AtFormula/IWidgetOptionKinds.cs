/*
 * Three empty interfaces, each extending IWidgetOption and adding no members.
 */
namespace AtFormula
{
    public interface ITextFilterWidgetOption : IWidgetOption
    {
    }

    public interface ITextWidgetOption : IWidgetOption
    {
    }

    public interface ICvWidgetOption : IWidgetOption
    {
    }
}
