/*
 * Declares an event whose payload is ThirdLoginArgs, carrying the state, Uname and code strings.
 */
using System;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{
    public class EventThirdLogin : Eventbasic<ThirdLoginArgs> { }

    public class ThirdLoginArgs
    {
        public String state { get; set; }
        public String Uname { get; set; }
        public String code { get; set; }
    }
   
}
