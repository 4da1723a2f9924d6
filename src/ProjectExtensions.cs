using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class ProjectExtensions
{
    public static bool ContainsParam(this Animator animator, string paramName)
    {
        return animator.parameters.Any(p => p.name == paramName);
    }

    /// <summary>
    /// The toggle of the group that is on, or null when none is.
    /// </summary>
    public static Toggle GetActive(this ToggleGroup group)
    {
        return group.ActiveToggles().FirstOrDefault();
    }
}
