/*
 * Event arguments that carry one value of any type, fixed at construction and read back through
 * Data.
 */
using System;

namespace OutlookContactsParser
{
    public class EventArg<T> : EventArgs
        {
            readonly T p_EventData;

            public EventArg(T data)
            {
                p_EventData = data;
            }

            public T Data
            {
                get { return p_EventData; }
            }
        }
}
