/*
 * Carries a gesture's sender and value as settable, untyped properties.
 */
namespace Mobile.Gestures
{
    using System;

    public class GestureEventArgs
    {
        public object Sender { get; set; }
        public Object Value { get; set; }

        public GestureEventArgs()
        {
        }
    }
}
