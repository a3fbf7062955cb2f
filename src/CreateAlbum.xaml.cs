/*
 * Dialog control that builds a new album from a typed name and either picked image files or a
 * chosen folder, registers it with ImageDB, and closes the popup reporting whether an album was
 * created. Callers read CreatedAlbum afterwards; it stays null on cancel or failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace batcher {
 public partial class createAlbum : UserControl {
	 Album _created = null;

	 public createAlbum() {
		 InitializeComponent();
		 initState();
	 }

	 protected void btnCancel_Click( object sender, EventArgs e ) {
		 PopupUtil.CloseDialog( this, false );
	 }

	 void initState() {
		 txtAlbumName.Focus();
		 this.KeyDown += new KeyEventHandler( createAlbum_KeyDown );
	 }

	 /// <summary>
	 /// Enter acts like the OK button, so the same validation and import run from the keyboard.
	 /// </summary>
	 void createAlbum_KeyDown( object sender, KeyEventArgs e ) {
		 if( e.Key == Key.Return )
			 btnOk_Click( this, e );
	 }

	 public bool FolderBased {
		 get { bool? checkState = this.btnPickFolder.IsChecked; return checkState.GetValueOrDefault(); }
	 }

	 public string AlbumName { get { return this.txtAlbumName.Text; } }

	 void btnOk_Click( object sender, RoutedEventArgs e ) {
		 // An invalid name returns without closing, leaving the dialog open for correction.
		 if( !ImageDB.ValidAlbumName( txtAlbumName.Text ) )
			 return;

		 if( !FolderBased )
			 _created = importFiles( AlbumName );
		 else
			 _created = importFolder( AlbumName );

		 // The result is true only when an album was added; a cancelled picker or a refused
		 // AddAlbum closes it with false.
		 PopupUtil.CloseDialog( this, ( _created != null ) );
	 }

	 public Album CreatedAlbum { get { return _created; } }

	 Album importFiles( string albumName ) {
		 try {
			 string[] files = UIUtil.SelectImageFiles();
			 if( files == null )
				 return null;

			 Album newAlbum = new Album( albumName );
			 foreach( string file in files ) {
				 newAlbum.Add( file );
			 }
			 if( ImageDB.AddAlbum( newAlbum ) )
				 return newAlbum;
		 } catch( Exception e ) { Util.OnError( e, "Unable to create album!" ); }
		 return null;
	 }

	 Album importFolder( string albumName ) {
		 string dir = UIUtil.ChooseFolder( TextUtil.Str( "ImportChooseFolder" ) );
		 if( dir == null )
			 return null;

		 Album newAlbum = new Album( albumName );
		 newAlbum.AddFolder( dir );
		 if( ImageDB.AddAlbum( newAlbum ) )
			 return newAlbum;
		 else
			 return null;
	 }
 }
}
