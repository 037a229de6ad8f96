using System;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// EventArgs to process Class that Times out while processing 
    /// parallel and asynchronous processes
    /// </summary>
    public class TimerEventArgs: System.EventArgs
    {
       private object m_DelayedObject;

       /// <summary>
       /// The Event Arg class to use when TimeOut occurs
       /// </summary>
       public object DelayedObject
       {
           get
           {
               return m_DelayedObject;
           }
           set
           {
               // Both sides are typed object, so this compares references. An equal but distinct
               // instance still replaces the stored one.
               if(m_DelayedObject != value)
                   m_DelayedObject = value;
           }
       }
    }
}
