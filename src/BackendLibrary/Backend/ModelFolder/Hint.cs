/*
 * Immutable hint with a header, a type and up to three text parts, plus a lookup of the partner's
 * hint of a given type.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Android.Text;
using BackendLibrary.Backend.EngineFolder;
using Console = System.Console;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Hint
    {
        [DataMember]
        public readonly string Header;

        [DataMember]
        public readonly HintType Type;

        [DataMember]
        public readonly HintText1 Text1;

        [DataMember]
        public readonly HintText2 Text2;

        [DataMember]
        public readonly HintText3 Text3;

        public Hint(HintType type, string header, HintText1 text1, HintText2 text2, HintText3 text3)
        {
            Header = header;
            Type = type;
            Text1 = text1;
            Text2 = text2;
            Text3 = text3;
        }

        /// <summary>
        /// Returns null when partner info or its hint list is missing or no hint has that type;
        /// with several hints of one type the first in the list wins.
        /// </summary>
        public static Hint GetHintByType(HintType type)
        {
            if (Engine.Instance.Model.PartnerInfo == null ||
                Engine.Instance.Model.PartnerInfo.Hints == null)
            {               
                return null;
            }
            return Engine.Instance.Model.PartnerInfo.Hints.FirstOrDefault(hint => hint.Type == type);
        }
    }
}
