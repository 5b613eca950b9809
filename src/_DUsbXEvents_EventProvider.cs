namespace ObnoTec
{
    /// <summary>
    /// Each subscriber gets its own sink advised on the driver's connection point.
    /// </summary>
    internal sealed class _DUsbXEvents_EventProvider : _DUsbXEvents_Event, System.IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            // This GUID names the outgoing event interface whose connection point is requested
            // from the container.
            System.Guid g = typeof(_DUsbXEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out m_ConnectionPoint);
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public event ObnoTec._DUsbXEvents_MeasureArrivedEventHandler MeasureArrived
        {
            add
            {
                lock (this)
                {

                    // Lazy initialization of event provider and connection point
                    if (m_ConnectionPoint == null)
                        Init();

                    // Instantiate new Sink object
                    _DUsbXEvents_SinkHelper oSink = new _DUsbXEvents_SinkHelper();

                    // Advise and get the cookie, which identifies this sink to the connection
                    // point; remove passes it back to Unadvise.
                    m_ConnectionPoint.Advise(oSink, out oSink.m_dwCookie);
                    oSink.m_MeasureArrivedDelegate = value;

                    // Add the sink to the collection.
                    m_aEventSinkHelpers.Add(oSink);
                }
            }
            remove
            {
                lock (this)
                {
                    // Check if connection point has been created and
                    // a sink has been added.
                    if (m_aEventSinkHelpers != null)
                    {
                        // Look for the sink based on the delegate.
                        int lCount = m_aEventSinkHelpers.Count;
                        int i = 0;
                        if (0 < lCount)
                        {
                            while (true)
                            {
                                _DUsbXEvents_SinkHelper oSink = (_DUsbXEvents_SinkHelper)m_aEventSinkHelpers[i];
                                // Delegate equality compares target and method, so only the first
                                // sink holding an equal handler is detached; a handler added twice
                                // needs two removals.
                                if (oSink.m_MeasureArrivedDelegate != null && oSink.m_MeasureArrivedDelegate.Equals(value))
                                {
                                    // Remove the Sink from our collection.
                                    m_aEventSinkHelpers.RemoveAt(i);

                                    // Unadvise the sink.
                                    // Call native method in IConnectionPoint interface:
                                    m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                                    // If we only had one delegate, then we must be 
                                    // removing the last one; set everything to null, 
                                    // so that we'll re-Init next time around.
                                    if (lCount <= 1)
                                    {
                                        // Release connection point and set to null.
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        // lCount was read before RemoveAt, so a value of 1 means
                                        // the list is now empty; nulling both fields makes the
                                        // next add run Init again.
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }

                                ++i;
                                // Reaching the end without a match leaves everything unchanged, so
                                // removing a handler that was never added does nothing.
                                if (lCount <= i)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The argument must implement IConnectionPointContainer or the cast throws; the connection
        /// point is only looked up on the first add.
        /// </summary>
        public _DUsbXEvents_EventProvider(object ConnectionPointContainer)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)ConnectionPointContainer;
        }

        public void Dispose()
        {
            lock (this)
            {
                // Unadvise every sink still subscribed and release the connection point, so the
                // driver calls no sink after the provider is gone.
                if (m_ConnectionPoint != null)
                {
                    foreach (_DUsbXEvents_SinkHelper oSink in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            System.GC.SuppressFinalize(this);
        }
    }
}
