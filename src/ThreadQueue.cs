/*
 * Feeds thumbnail loads to the thread pool one at a time. Add queues requests and lazily starts a
 * repeating 100 ms timer, and each tick hands the front entry to ThumbnailNode.LoadThread.
 * CancelThumbLoads drops cancelable entries together with their cache keys, and every list change
 * happens under one lock.
 */
using System.Timers;
using System.Collections.Generic;

namespace batcher {
 public class ThreadQueue {
	 static List<ThumbnailNode.LoadThreadInfo> _thumbLoadQueue = new List<ThumbnailNode.LoadThreadInfo>();
	 static object _thumbLoadQueueLock = new object();
	 static int _processFrequency = 100;
	 static Timer _selfTimer = null;
	 static void init() {
		 _selfTimer = new Timer();
		 _selfTimer.Interval = _processFrequency;
		 _selfTimer.AutoReset = true;
		 _selfTimer.Elapsed += _selfTimer_Elapsed;
		 _selfTimer.Start();
	 }
	 static void _selfTimer_Elapsed(object sender, ElapsedEventArgs e) {
		 if( _thumbLoadQueue.Count > 0 ) {
			 ThumbnailNode.LoadThreadInfo info;
			 lock( _thumbLoadQueueLock ) {
				 // Checked again under the lock: a cancel may have emptied the queue since.
				 if( _thumbLoadQueue.Count == 0 )
					 return;
				 info = _thumbLoadQueue[0];
				 _thumbLoadQueue.RemoveAt( 0 );
				 System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback( ThumbnailNode.LoadThread ), info );
			 }
		 }
	 }
	 public static void Add( ThumbnailNode.LoadThreadInfo info ) {
		 if( _selfTimer == null )
			 init();

		 lock( _thumbLoadQueueLock ) {
			 // Requests with a non-empty ID jump to the front, so the newest of them loads first;
			 // the others wait at the back in arrival order.
			 if( info.ID != System.Guid.Empty )
				 _thumbLoadQueue.Insert( 0, info );
			 else
				 _thumbLoadQueue.Add( info );
		 }
	 }
	 public static void CancelThumbLoads() {
		 List<string> keysToFlush = new List<string>();
		 List<ThumbnailNode.LoadThreadInfo> infosToFlush = new List<ThumbnailNode.LoadThreadInfo>();

		 lock( _thumbLoadQueueLock ) {
			 foreach( ThumbnailNode.LoadThreadInfo info in _thumbLoadQueue ) {
				 if( info.CanCancel ) {
					 keysToFlush.Add( ThumbnailNode.CacheKey( info.FileName , info.ID ) );
					 infosToFlush.Add( info );
				 }
			 }

			 // Cache keys are cleared for exactly the entries being removed, while still holding
			 // the lock.
			 ThumbnailNode.ClearCacheKeys( keysToFlush.ToArray() );
			 _thumbLoadQueue.RemoveAll( delegate( ThumbnailNode.LoadThreadInfo i ) { return i.CanCancel; } );
		 }
	 }
 }
}
