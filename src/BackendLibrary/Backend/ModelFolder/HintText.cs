/*
 * Text-and-image pair for hint parts; the three subclasses are identical but distinct types, so
 * each text position of a Hint has its own type. Each constructor adds a .png extension to a given
 * image name.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class HintText
    {
        [DataMember]
        public string Value;
        [DataMember]
        public string ImageName;
    }

    [Serializable]
    [DataContract]
    public class HintText1 : HintText
    {
        public HintText1(string value, string imageName = null)
        {
            Value = value;
            // Null or empty names leave ImageName null; a name such as arrow becomes arrow.png, so
            // callers pass names without an extension.
            if (!string.IsNullOrEmpty(imageName))
            {
                ImageName = imageName + ".png";
            }
        }
    }

    [Serializable]
    [DataContract]
    public class HintText2 : HintText
    {
        public HintText2(string value, string imageName = null)
        {
            Value = value;
            if (!string.IsNullOrEmpty(imageName))
            {
                ImageName = imageName + ".png";
            }
        }
    }

    [Serializable]
    [DataContract]
    public class HintText3 : HintText
    {
        public HintText3(string value, string imageName = null)
        {
            Value = value;
            if (!string.IsNullOrEmpty(imageName))
            {
                ImageName = imageName + ".png";
            }
        }
    }
}
