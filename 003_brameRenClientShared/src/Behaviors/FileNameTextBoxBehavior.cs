using System.IO;
using System.Linq;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// This behavior only allows user enter specific text
    /// with associated objects that can be either <see cref="T:System.Windows.Controls.TextBox"/>
    /// or <see cref="T:System.Windows.Controls.PasswordBox"/>.
    /// </summary>
    public sealed class FilenameTextBoxBehavior : TextBoxBehavior
    {
        private static readonly char[] _invalidCharacters;

        /// <summary>
        /// The invalid character set is read once per process and shared by all instances.
        /// </summary>
        static FilenameTextBoxBehavior()
        {
            _invalidCharacters = Path.GetInvalidFileNameChars();
        }

        /// <summary>
        /// Rejects the whole text if any single character is invalid; an empty string is allowed.
        /// </summary>
        protected override bool TextAllowed(string text)
        {
            foreach(char item in text)
            {
                if (_invalidCharacters.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
