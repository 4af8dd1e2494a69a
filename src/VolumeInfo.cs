namespace RecoveRx
{
    /// <summary>
    /// One USB disk as the format tab lists it.
    /// </summary>
    class VolumeInfo
    {
        /// <summary>
        /// The drive letters of its volumes, e.g. "E:".
        /// </summary>
        public System.Collections.Generic.List<string> letters = new System.Collections.Generic.List<string>();
        public string label;
        public string fileSystem;
        public ulong size;
    }
}
