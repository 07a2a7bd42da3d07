/*
 * Runs one synchronisation pass: it loads the server index and the client iTunes library, hands
 * them to Analyser, and copies the queued files on a pool of worker threads. The static queue is
 * the only channel between the analysis, which enqueues through ServerAccess.CopyTrack, and the
 * workers, which dequeue and copy; its lock also guards the exiting flag. SyncWithServer starts
 * the workers and sets workersRunning before any track is queued. Its finally block raises Exiting
 * and waits for the queue to drain and every worker to end before it closes the log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace MediaAggregation
{
  public class MediaAggregator
  {
    public static Queue<Track> TrackList
    {
      get { return tracks; }
    }

    /// <summary>
    /// Read and written under the queue's lock, so a worker's loop test sees the value that
    /// SyncWithServer set.
    /// </summary>
    public static bool Exiting
    {
      get
      {
        bool curVal = false;
        lock ( TrackList )
        {
          curVal = exiting;
        }
        return curVal;
      }

      set
      {
        lock ( TrackList )
        {
          exiting = value;
        }
      }
    }

    /// <summary>
    /// Worker loop run on a thread-pool thread; p is the worker's index, used only in log text.
    /// </summary>
    private static void StartProc( object p )
    {
      string threadName = "Thread #" + p.ToString();
      Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

      Track curElement = null;

      if ( DEBUG )
      {
        Console.WriteLine( "Started thread {0}", threadName );
        Console.Out.Flush();
      }

      // The loop ends only once Exiting is set, the last pass dequeued nothing and the queue is
      // empty, so tracks queued before shutdown are still copied.
      do
      {
        lock ( TrackList )
        {
          // Queue.Dequeue throws InvalidOperationException when the queue is empty; that case
          // becomes null and leads to the one-second idle sleep below.
          try
          {
            curElement = TrackList.Dequeue();
            if ( DEBUG )
            {
              Console.WriteLine( "{0}: Queue size now {1}", threadName,
                                 TrackList.Count.ToString() );
              Console.Out.Flush();
            }
          }
          catch
          {
            curElement = null;
          }
        }

        // if have track to copy do it
        if ( curElement != null )
        {
          string srcFP = curElement.ClientFilePath;
          string dstFP = curElement.ServerFilePath;
          string dstDir = String.Empty;

          // A failed copy is logged and the worker moves on to the next track, so one bad file
          // does not stop the pass; File.Copy overwrites any existing server copy.
          try
          {
            dstDir = Path.GetDirectoryName( dstFP );
            if ( !Directory.Exists( dstDir ) )
              Directory.CreateDirectory( dstDir );
            
            if ( DEBUG )
            {
              Console.WriteLine( "{0}: Copy {1} to {2}", threadName, srcFP, dstFP );
              Console.Out.Flush();
            }

            File.Copy( srcFP, dstFP, true );
          }
          catch ( Exception ex )
          {
            Console.WriteLine( "Failed to copy \"{0}\" to \"{1}\": {2}",
                               srcFP, dstFP, ex.Message );
            if ( DEBUG )
            {
              Console.WriteLine( ex.ToString() );
              Console.WriteLine( ex.StackTrace );
            }
            Console.Out.Flush();
          }
        }
        else
        {
          if ( DEBUG )
          {
            Console.WriteLine( "Thread {0} idle...", threadName );
            Console.Out.Flush();
          }
          Thread.Sleep( TimeSpan.FromSeconds( 1 ) );
        }
      } while ( !Exiting || curElement != null || TrackList.Count > 0 );
      // Counted down atomically because workers end on different threads; SyncWithServer's wait
      // loop needs this count to reach zero.
      Interlocked.Decrement( ref workersRunning );
    }

    public void SyncWithServer()
    {
      string appData = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
      string logDir = appData + @"\MellaDor\HP MediaSmart Server";
      Directory.CreateDirectory( logDir );
      string logFile = logDir + @"\MediaAggregator.txt";
      bool bBeginCopy = false;
      TextWriter console = Console.Out, error = Console.Error;

      try
      {
        Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
        Process p = Process.GetCurrentProcess();
        p.PriorityClass = ProcessPriorityClass.BelowNormal;

        // setup configuration from .ini file
        DrataNia.IniFile configuration = new DrataNia.IniFile( "iTunesContentAggregator", true );

        configuration.Load();
        // MaxWorkers is passed as the fallback for the Workers setting and must be settled before
        // the loop below starts that many workers.
        DEBUG = configuration.GetBoolean( "Debug", false );
        MaxWorkers = configuration.GetInt( "Workers", MaxWorkers );
        configuration.Dispose();
        configuration = null;

        // setup worker processes to copy files
        // Workers start before any track is queued and idle until the analysis enqueues copies.
        Exiting = false;
        // Set to the full count before any worker is queued, so the wait in the finally block
        // cannot see zero while a worker has not yet started.
        workersRunning = MaxWorkers;
        for ( int i = 0; i < MaxWorkers; ++i )
          ThreadPool.QueueUserWorkItem( new WaitCallback( StartProc ), i );

        // From here on, output, including worker messages, is appended to the log file until the
        // finally block restores the original writers.
        StreamWriter logWriter = File.AppendText( logFile );
        Console.SetOut( logWriter );
        Console.SetError ( logWriter );

        string nameOfMachine = Environment.MachineName;
        string nameOfUser = Environment.UserName;

        Console.WriteLine( "**************************" );
        Console.WriteLine( "Starting synchronising with server at {0} on {1}",
                           DateTime.Now.ToString( "T" ), DateTime.Today.ToString( "d" ) );
        Console.WriteLine( "Reading server music info for user {0} on {1}", nameOfUser, nameOfMachine );
        Console.WriteLine( "Reading server music info for user {0} on {1}", nameOfUser, nameOfMachine );

        TrackCollection serverTracks = new TrackCollection();
        PlayListCollection serverPlaylists = new PlayListCollection();

        ServerAccess server = null;

        try
        {
          server = new ServerAccess();

          Console.WriteLine( "Server name: {0}", server.ServerName );
          serverTracks    = server.Tracks;
          serverPlaylists = server.PlayLists;
        }
        catch ( UserAccessException ex )
        {
          Console.WriteLine( "Failed to access server" );
          Console.WriteLine( ex.Message );
          Console.Out.Flush();
          return;
        }
        catch ( Exception ex )
        {
          Console.WriteLine( "Failed to access server" );
          Console.WriteLine( "Exception: {0}", ex );
          Console.WriteLine( "**************************" );
          Console.Out.Flush();
          return;
        }

        Console.WriteLine( "Reading client iTunes Database..." );
        TrackCollection clientTracks = new TrackCollection();
        PlayListCollection clientPlaylists = new PlayListCollection();
        iTunesParser itunesDB = null;
        try
        {
          try
          {
            itunesDB = new iTunesParser( server );
            clientTracks    = itunesDB.Tracks;
            clientPlaylists = itunesDB.PlayLists;
          }
          catch ( Exception ex )
          {
            Console.WriteLine( "Failed to access iTunes library" );
            Console.WriteLine( "Exception: {0}", ex );
            Console.WriteLine( "**************************" );
            Console.Out.Flush();
            return;
          }
        }
        finally
        {
          if ( itunesDB != null )
            itunesDB.Dispose();
        }

        Console.WriteLine( "Success collecting data" );
        Console.WriteLine( "Begin data copy at {0} on {1}",
                           DateTime.Now.ToString( "T" ), DateTime.Today.ToString( "d" ) );

        // Set only once both server and client data were read, so the finish line is logged only
        // for a pass that reached the copy stage.
        bBeginCopy = true;

        try
        {
          Analyser.SyncTracksAndPlaylists( server, serverTracks, clientTracks, serverPlaylists, clientPlaylists );
        }
        catch ( Exception ex )
        {
          Console.WriteLine( "Failed to copy files" );
          Console.WriteLine( "Exception: {0}", ex );
          Console.WriteLine( "**************************" );
          Console.Out.Flush();
          return;
        }
      }
      finally
      {
        // Lets workers leave their loops once the queue is empty; anything already queued is still
        // copied.
        Exiting = true;

        // wait until queue is empty and the workers have ended their copies
        bool empty = false;
        int thisCnt = 0;
        // Between checks this sleeps one second per queued track, and at least one second: with 5
        // tracks queued it waits 5 seconds before looking again.
        do
        {
          lock ( TrackList )
          {
            thisCnt = TrackList.Count;
          }
          empty = ( thisCnt == 0 && workersRunning <= 0 );
          if ( !empty )
            Thread.Sleep( TimeSpan.FromSeconds( Math.Max( thisCnt, 1 ) ) );
        } while ( !empty );

        if ( bBeginCopy )
        {
          Console.WriteLine( "Finish data copy at {0} on {1}",
                             DateTime.Now.ToString( "T" ), DateTime.Today.ToString( "d" ) );
          Console.Out.Flush();
        }

        // Once the copies have ended, the log file is closed and the console given back.
        if ( Console.Out != console )
        {
          // Closing Console.Out closes the log StreamWriter, which was installed as both output
          // and error. This happens only after the workers, which also write to it, have ended.
          Console.Out.Close();
          Console.SetOut( console );
          Console.SetError( error );
        }
      }
    }

    /// <summary>
    /// Static initializers run in order, so the queue below starts with capacity 4; that is only an
    /// initial size and the queue grows as needed.
    /// </summary>
    private static int MaxWorkers = 4;
    public static bool DEBUG = false;
    /// <summary>
    /// Shared with ServerAccess.CopyTrack, which enqueues under the same lock that the workers use
    /// to dequeue.
    /// </summary>
    private static Queue<Track> tracks = new Queue<Track>( MaxWorkers );
    private static bool exiting = false;
    private static int workersRunning = 0;
  }
}
