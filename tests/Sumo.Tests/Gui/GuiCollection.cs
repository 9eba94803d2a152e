using Xunit;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// The tests that open windows run alone, one after the other: WinForms under Mono is not
    /// safe with windows on several threads at once.
    /// </summary>
    [CollectionDefinition("Gui", DisableParallelization = true)]
    public class GuiCollection
    {
    }
}
