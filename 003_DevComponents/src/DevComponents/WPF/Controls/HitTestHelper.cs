using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// Performs hit testing in visual tree and returns list of matching visual objects you specify with the condition.
	/// </summary>
	/// <typeparam name="T">Type of visual objects to return.</typeparam>
    public class HitTestHelper<T> where T : class
    {
        /// <summary>
        /// Holds results only while a search runs; it is reset to null after each call, so one
        /// instance must not run two searches at the same time.
        /// </summary>
        private List<T> _All = new List<T>();
        private Predicate<T> _Condition;
        private Visual _Reference;
        private Point _Position;
        private bool _CallbackIndicateToContinue;
		/// <summary>
		/// Perform hit testing in given visual referece and returns all visuals matching the condition against the reference.
		/// </summary>
		/// <param name="reference">Reference visual object.</param>
		/// <param name="position">Reference visual object position.</param>
		/// <param name="condition">Optional condition to perform on visual matches.</param>
		/// <returns>List of visual matches.</returns>
        public List<T> FindAll(Visual reference, Point position, Predicate<T> condition = null)
        {
            _Reference = reference;
            _Position = position;
            _Condition = condition;
            // True makes the callback gather every match instead of stopping at the first.
            _CallbackIndicateToContinue = true;
           
            _All = new List<T>();
            // No filter callback is passed, so every visual under the point reaches the callback.
            VisualTreeHelper.HitTest(_Reference, null, _HitTestResultCallback, new PointHitTestParameters(_Position));
            // The list is handed to the caller and the field cleared, so the caller's list is not
            // reused by the next search.
            List<T> done = _All;
            _All = null;
            return done;
        }

        /// <summary>
        /// Perform hit testing in given visual referece and returns one visual matching the condition against the reference.
        /// </summary>
        /// <param name="reference">Reference visual object.</param>
        /// <param name="position">Reference visual object position.</param>
        /// <param name="condition">Optional condition to perform on visual matches.</param>
        /// <returns>Visual match.</returns>
        public T FindOne(Visual reference, Point position, Predicate<T> condition = null)
        {
            _Reference = reference;
            _Position = position;
            _Condition = condition;
            // False makes the callback stop at the first visual that passes the condition.
            _CallbackIndicateToContinue = false;
           
            _All = new List<T>();
            VisualTreeHelper.HitTest(_Reference, null, _HitTestResultCallback, new PointHitTestParameters(_Position));
            T match = default(T);
            // Returns the first match hit testing reports; null when nothing matches.
            if(_All.Count>0)
                match = _All[0];
            _All = null;
            return match;
        }

        private HitTestResultBehavior _HitTestResultCallback(HitTestResult result)
        {
            // Visuals not of type T are skipped and the search continues past them.
            T match = result.VisualHit as T;
            if (match != null)
            {
                // A null condition accepts every visual of type T.
                if (_Condition==null || _Condition.Invoke(match))
                {
                    _All.Add(match);
                    if (!_CallbackIndicateToContinue)
                        // stop
                        return HitTestResultBehavior.Stop;
                }
            }
            return HitTestResultBehavior.Continue;
        }
    }
}
