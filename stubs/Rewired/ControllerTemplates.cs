// Stand-in for Rewired's controller template interfaces (the base of src/Rewired/IFlightPedalsTemplate.cs).
namespace Rewired
{
    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateAxis
    {
    }
}
