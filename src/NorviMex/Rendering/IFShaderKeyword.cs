namespace NorviMex.Rendering
{
    /// <summary>
    /// The keywords of the project's shaders. A toggle property of a shader (e.g. _Rim) switches its keyword.
    /// </summary>
    public static class IFShaderKeyword
    {
        public const string Rim_ON = "_RIM_ON";
    }
}
