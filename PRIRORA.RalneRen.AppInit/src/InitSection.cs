using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RalneRen.AppInit;

/// <summary>
/// An ordered group of initialisation steps and nested sections; running it runs them in order.
/// </summary>
public class InitSection : InitElement
{
    public InitSection(string name)
        : base(name, parameters => { })
    {
    }

    public IReadOnlyList<InitElement> Elements => m_elements;

    public void AddLast(InitElement element)
    {
        m_elements.Add(element);
    }

    /// <summary>
    /// The section with this name among the nested sections at any depth; null if none.
    /// </summary>
    public InitSection? GetInitSection(string name)
    {
        foreach (var section in m_elements.OfType<InitSection>())
        {
            if (section.Name == name)
            {
                return section;
            }

            var found = section.GetInitSection(name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public override void Run(InitParameters parameters)
    {
        foreach (var element in m_elements)
        {
            element.Run(parameters);
        }

        base.Run(parameters);
    }

    private readonly List<InitElement> m_elements = new List<InitElement>();
}
