/*
 * Uploads a batch of images to Flickr, optionally resizing them into a temporary folder first.
 * Each upload is added to a photoset when an album ID is given, and progress and a final done
 * marker go through the log callback.
 */
using System;
using System.IO;
using System.Windows;

// Flickr Uploading Task

namespace batcher {
	[Serializable]
	public class FlickRTask : ResizeTask {
		FlickrNet.Flickr FlickRObj;
		string AlbumID;
		public FlickRTask( LogCallBack lcb, string[] files, ResizeInfo ri, FlickrNet.Flickr f, string albumID ) : base( lcb, null, files, ri ) {
			FlickRObj = f;
			AlbumID = albumID;
		}

		public static void Do( object FlickRTaskObj ) {
			FlickRTask rt = FlickRTaskObj as FlickRTask;
			if( rt == null )
				return;

			if( rt.FlickRObj == null || !rt.FlickRObj.IsAuthenticated ) {
				rt.LogCB( new LogInfo( "FlickR not authenticated.", 100, LogInfo.LogInfoType.Global, true ) );
				return;
			}

			string tempFolder = null;
			string[] uploadFiles = rt.Files;

			// With resize settings, the resized copies are uploaded instead of the originals, and
			// the temp folder is removed after the loop.
			if( rt.Settings != null ) {
				tempFolder = FileUtil.GetTempFolderName();
				Directory.CreateDirectory( tempFolder );

				ImageUtil.Resize( rt.Files, tempFolder, rt.Settings, rt.LogCB );
				uploadFiles = Directory.GetFiles( tempFolder );
			}

			bool bSuccess = true;
			string errors = string.Empty;
			for( int i = 0; i < uploadFiles.Length; i++ ) {
				string curr = uploadFiles[i];
				string img = Path.GetFileName( curr );
				// Progress is the share of files already started: the third of four files (i = 2)
				// reports 50.
				int progress = Convert.ToInt32( ( 100.0 * i ) / uploadFiles.Length );

				rt.LogCB( new LogInfo( "Uploading: " + img, progress, LogInfo.LogInfoType.Global ) );
				try {
					string photoID = rt.FlickRObj.UploadPicture( curr );
					if( !string.IsNullOrEmpty(rt.AlbumID) )
						rt.FlickRObj.PhotosetsAddPhoto( rt.AlbumID, photoID );
				} catch( Exception ex ) {
					// A failed file does not stop the batch; its message and file name are
					// collected for the final report.
					errors += ex.Message + " (" + img + ")\r\n";
					bSuccess = false;
				}
			}

			if( !string.IsNullOrEmpty( tempFolder ) )
				Directory.Delete( tempFolder, true ); // delete temp directory

			// Only a top-level task shows the final result text; a subtask reports done without
			// it.
			if( !rt.IsSubTask )
				rt.LogCB( new LogInfo( TaskInfo.DoneMarker, 100, LogInfo.LogInfoType.Global, true, bSuccess ? SuccessMessage : errors, bSuccess ) );
			else
				rt.LogCB( new LogInfo( TaskInfo.DoneMarker, 100, LogInfo.LogInfoType.Global, false ) );
		}

		public static string SuccessMessage { get { return "Please login to FlickR to verify your uploaded images."; } }
	}
}
