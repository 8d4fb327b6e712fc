namespace NorviMex.Tools.UI
{
    /// <summary>
    /// Sets a property's backing field, telling whether it changed (uGUI keeps its own copy internal).
    /// </summary>
    public static class SetPropertyUtility
    {
        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return false;
            }

            currentValue = newValue;
            return true;
        }
    }
}
