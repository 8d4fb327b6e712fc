namespace NorviMex.Tools.VALSARIO
{
    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    /// <summary>
    /// A controller's button event: the controller it came from.
    /// </summary>
    public struct ControllerInteractionEventArgs
    {
        public VALSARIO_ControllerReference controllerReference;
    }
}
