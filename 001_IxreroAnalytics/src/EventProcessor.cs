/*
 * Moves emitted events off the main thread. Enqueue appends to a locked list, and a worker thread
 * woken by TriggerRun or Stop swaps that list for an empty one. It then validates and JSON-encodes
 * each event and hands the text to EventWriter. Start and Stop may alternate, each Start creating
 * a fresh thread; a second Start without a Stop throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Ixrero.Analytics
{
    internal class EventProcessor
    {
        const   int     TriggerHandleIndex  = 0;
        const   int     ExitHandleIndex     = 1;

        const   int     ListPreAllocate     = 128;

        EventWaitHandle m_triggerEvent;
        EventWaitHandle m_exitThreadEvent;

        WaitHandle[]    m_eventArray;

        Thread          m_thread;

        
        object                  m_queueLock;
        List< IEventData >      m_queue;

        Validator               m_validator;

        EventWriter             m_writer;

        public EventProcessor( string processingDirectory, string outputDirectory )
        {
            m_queueLock     = new object();
            m_queue         = new List<IEventData>( ListPreAllocate );

            m_validator     = new Validator();
            
            m_writer        = new EventWriter( processingDirectory, outputDirectory );

            // The trigger resets itself after waking the thread, so several TriggerRun calls
            // during one wait cause one pass. The exit event stays set until the next Start resets
            // it.
            m_triggerEvent      = new AutoResetEvent( false );
            m_exitThreadEvent   = new ManualResetEvent( false );

            m_eventArray        = new WaitHandle[2];
            m_eventArray[TriggerHandleIndex]    = m_triggerEvent;
            m_eventArray[ExitHandleIndex]       = m_exitThreadEvent;
        }

        public void Start()
        {
            if ( m_thread != null )
            {
                throw new Exception( "EventProcessor already started" );
            }

            // Setting the trigger makes the new thread's first wait return at once, which flushes
            // anything queued while stopped.
            m_triggerEvent.Set();
            m_exitThreadEvent.Reset();

            m_thread = new Thread( ThreadRun );
            m_thread.Start();
        }

        public void Stop()
        {
            // Join blocks the caller until the worker finishes its last pass and closes the
            // writer.
            m_exitThreadEvent.Set();
            
            if ( m_thread != null )
            {
                m_thread.Join();
                m_thread = null;
            }
        }

        public void TriggerRun()
        {
            m_triggerEvent.Set();
        }

        public void Enqueue( IEventData eventData )
        {
            lock ( m_queueLock )
            {
                m_queue.Add( eventData );
            }
        }

        void ThreadRun()
        {
            m_writer.Initilize();

            var eventCache = new List<IEventData>( ListPreAllocate );

            int waitResult;
            do
            {
                // WaitAny returns the lowest signalled index. If trigger and exit are both set,
                // this pass reports 0 and the next wait returns 1 because exit is still set.
                // Either way the queue is drained once more before the loop ends.
                waitResult = WaitHandle.WaitAny( m_eventArray );

                lock( m_queueLock )
                {
                    var oldQueue    = eventCache;

                    // Swapping lists keeps the lock short: producers append to the cleared cache
                    // list while this thread works through the old queue.
                    eventCache  = m_queue;
                    m_queue     = oldQueue;
                }

                foreach ( var eventData in eventCache )
                {
                    ProcessEvent( eventData );
                }

                eventCache.Clear();

                m_writer.Update();
            }
            while( waitResult != ExitHandleIndex );

            m_writer.Close();
        }

        void ProcessEvent( IEventData eventData )
        {
            var eventObj    = eventData.Event;
            var attrs       = eventObj.GetType().GetCustomAttributes(typeof(AnalyticEventTypeAttribute), false);

            // Indexing [0] relies on Emit queueing only types that carry
            // AnalyticEventTypeAttribute.
            var attr        = (AnalyticEventTypeAttribute)attrs[0];

            try
            {
                // this doesn't really need to be done on the threaded run, but lets do it once 
                // per event than per user per event, plus it can do pre-processing
                m_validator.Execute( eventObj );
            }
            catch ( Exception e ) 
            {
                // An event the validator rejects is dropped without a log entry.
                return;
            }

            EventWrapper wrapper = new EventWrapper( eventData);

            string json = null;
            try
            {
                json = Tiny.Json.Encode( wrapper, false );
            }
            catch(System.Exception e)
            {
                Debug.LogError("Failed to json serialise event " + attr.Name + ".v" + attr.Version + ": " + e);
                return;
            }

            try
            {
                m_writer.WriteToDisk( json );
            }
            catch (System.Exception e)
            {
                // A failed write is logged and the event is not retried.
                Debug.LogError("Failed to write event to disk " + attr.Name + ".v" + attr.Version + ": " + e);
            }
        }
    }
}
