/*
 * Specializes the generic progress-adorner behavior for EllipseProgressAdorner and adds nothing.
 */
using System.Windows;
using brameRen.Client.Shared.Controls;

namespace brameRen.Client.Shared.Behaviors
{
    public sealed class EllipseProgressAdornerBehavior : ProgressAdornerBehavior<EllipseProgressAdorner>
    {
    }
}
