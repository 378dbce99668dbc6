// Stand-in for Acr.UserDialogs 7 (not served here): the option and result types the app core uses.
namespace Acr.UserDialogs
{
    /// <summary>
    /// An alert given as a config object.
    /// </summary>
    public class AlertConfig
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The keyboard a prompt asks for.
    /// </summary>
    public enum InputType
    {
        Default,
        Number
    }

    /// <summary>
    /// The backdrop of the loading overlay.
    /// </summary>
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    /// <summary>
    /// The answer to a prompt: Ok is false when it was cancelled.
    /// </summary>
    public class PromptResult
    {
        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }

        public string Value { get; }
    }
}
