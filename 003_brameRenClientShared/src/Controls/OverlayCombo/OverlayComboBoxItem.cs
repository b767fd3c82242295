/*
 * Combo box item with its own default style. It passes a left-button release on to the base
 * handling only when the press also began on this item, and it returns no automation peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace brameRen.Client.Shared.Controls.OverlayCombo
{
    public class OverlayComboBoxItem : ComboBoxItem
    {
        static OverlayComboBoxItem()
        {
            // Makes the theme look up the style keyed by this type rather than the ComboBoxItem
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OverlayComboBoxItem), new FrameworkPropertyMetadata(typeof(OverlayComboBoxItem)));
        }

        /// <summary>
        /// Set on press and cleared on the next release. A release whose press started elsewhere
        /// skips the base handling.
        /// </summary>
        private bool _hasUserPressedOnMe;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _hasUserPressedOnMe = true;

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_hasUserPressedOnMe)
            {
                _hasUserPressedOnMe = false;
                base.OnMouseLeftButtonUp(e);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }
    }
}
