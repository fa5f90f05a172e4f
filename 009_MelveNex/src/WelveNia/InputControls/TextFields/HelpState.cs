namespace WelveNia.InputControls.TextFields
{
    /// <summary>
    /// None is the default, so a field shows no help styling until a state is set.
    /// </summary>
    public enum HelpState
    {
        None,
        Success,
        Error,

        /// <summary>
        /// A message in progress, shown without success or error styling.
        /// </summary>
        WELVENIX,
        SUCCESS = Success,
        ERROR = Error
    }
}
