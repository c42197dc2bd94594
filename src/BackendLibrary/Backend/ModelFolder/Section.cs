/*
 * Abstract base for sections, including ParentSection. GetSectionById reads
 * Engine.Instance.Model.Sections under Model.Lock and returns the first section with that Id, or
 * null.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public abstract class Section : AbstractSection
    {
        protected Section(int id, int priority, string text, string description, long version, LPImage headerImage)
            : base(id, priority, text, description, version, headerImage)
        {
        }

        public static Section GetSectionById(int id)
        {
            lock (Model.Lock)
            {
                return Engine.Instance.Model.Sections.FirstOrDefault(section => section.Id == id);
            }
        }
    }
}
