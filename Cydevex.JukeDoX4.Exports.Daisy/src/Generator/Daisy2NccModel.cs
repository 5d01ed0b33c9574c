/*
 * Collects navigation entries in call order: AddNavigation builds each from index, name, optional
 * class and SMIL pointer, appends and returns it.
 */
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator;

public class Daisy2NccModel
{
    public List<Navigation> Navigations { get; } = [];

    public Navigation AddNavigation(int i, string navName, string? @class, SmilFilePointer smil)
    {
        var item = new Navigation(i, navName, @class, smil);
        Navigations.Add(item);
        return item;
    }
}
