namespace SimPad_Audio_Editor
{
    /// <summary>
    /// One file in the conversion list. The ListView has no columns, so it shows ToString().
    /// </summary>
    public class conversionItem
    {
        public string name { get; set; }
        public string size { get; set; }
        public string extension { get; set; }
        public string status { get; set; }
        public string file { get; set; }

        public conversionItem(string name, string size, string extension, string status, string file)
        {
            this.name = name;
            this.size = size;
            this.extension = extension;
            this.status = status;
            this.file = file;
        }

        public override string ToString()
        {
            return string.Format("{0}{1}   {2}   {3}", name, extension, size, status);
        }
    }
}
