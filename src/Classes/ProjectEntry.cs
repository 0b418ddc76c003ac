/*
 * Holds the settings for one entry: a path to a DLL or EXE, a code path, an image path, and
 * switches for excluding services or CLR items and for generating fields, constructors,
 * properties, methods and events. Each property only reads and writes its backing field with no
 * checks, so null or empty paths are stored as given.
 */
namespace ClassDiagramGen.Classes
{
    public class ProjectEntry
    {
        private string dllExePath;
        private string codePath;
        private string imagePath;
        /// <summary>
        /// Every switch starts false, so a new entry excludes nothing and generates no members
        /// until a caller sets them.
        /// </summary>
        private bool excludeServices = false;
        private bool excludeCLR = false;
        private bool genFields = false;
        private bool genConstructor = false;
        private bool genProps = false;
        private bool genMethods = false;
        private bool genEvents = false;

        public string DllExePath
        {
            get { return dllExePath; }
            set { dllExePath = value; }
        }

        public string CodePath
        {
            get { return codePath; }
            set { codePath = value; }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        public bool ExcludeServices
        {
            get { return excludeServices; }
            set { excludeServices = value; }
        }

        public bool ExcludeCLR
        {
            get { return excludeCLR; }
            set { excludeCLR = value; }
        }
       
        public bool GenerateFields
        {
            get { return genFields; }
            set { genFields = value; }
        }

        public bool GenerateConstructor
        {
            get { return genConstructor; }
            set { genConstructor = value; }
        }

        public bool GenerateProperties
        {
            get { return genProps; }
            set { genProps = value; }
        }

        public bool GenerateMethods
        {
            get { return genMethods; }
            set { genMethods = value; }
        }

        public bool GenerateEvents
        {
            get { return genEvents; }
            set { genEvents = value; }
        }

        /// <summary>
        /// Leaves all three paths null and every switch false.
        /// </summary>
        public ProjectEntry() { }

        /// <summary>
        /// Sets only the three paths; the switches keep their false defaults and must be set
        /// separately afterwards.
        /// </summary>
        public ProjectEntry(string dllExePath, string codePath, string imagePath)
        {
            this.DllExePath = dllExePath;
            this.CodePath = codePath;
            this.ImagePath = imagePath;
        }
    }
}
