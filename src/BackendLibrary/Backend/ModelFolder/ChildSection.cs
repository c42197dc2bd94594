/*
 * A section nested under another section by ParentId, with a flag for showing its header image;
 * all other data goes to Section unchanged.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ChildSection : Section
    {
        [DataMember]
        public readonly int ParentId;

        [DataMember]
        public readonly bool NeedToShowImage;

        public ChildSection(int id, int priority, string text, string description, long version, LPImage headerImage, int parentId, bool needToShowImage)
            : base(id, priority, text, description, version, headerImage)
        {
            ParentId = parentId;
            NeedToShowImage = needToShowImage;
        }
    }
}
