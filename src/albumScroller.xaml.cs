/*
 * Horizontal thumbnail strip that scrolls to a chosen item by animating the list box's left
 * margin. SetAlbums shows one random picture per album. While the slider is visible, a click or
 * slider move calls ScrollTo, which tells the main window, runs a short bounce animation and then
 * fades the selected border in. setPhotos hides the slider, turning on simple mode, in which the
 * strip slides slowly between its first and last item until paused. _targetIndex and _currentStory
 * hold the current target and the running animation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.Windows.Controls.Primitives;

namespace batcher {
 public partial class albumScroller : UserControl {
	 static string _itemContainerName = "Border";
	 const double _itemWidth = 112;
	 const double _defaultItemOpacity = 0.4;
	 const double _bounceScaleFactor = 0.45;
	 const double _bounceScaleFactorTime = 4;
	 const double _bounceScaleStatic = 60;
	 static int _simpleModeAnimationTime = 10 * 1000;
	 /// <summary>
	 /// Cache ID shared by all photo-mode thumbnails, whereas album thumbnails use each album's own
	 /// ID.
	 /// </summary>
	 public static Guid _photosCacheID = Guid.NewGuid();
	 /// <summary>
	 /// Seeded from the low bits of the current ticks; it is used only to pick each album's cover
	 /// picture.
	 /// </summary>
	 static Random _random = new Random((int) DateTime.Now.Ticks);

	 public bool SomeScopeFlag = false;
	 public class SomeScopeFunc : ScopeFunction {
		 /// <summary>
		 /// Raises SomeScopeFlag on construction and passes the base a delegate that lowers it
		 /// again.
		 /// </summary>
		 public SomeScopeFunc( albumScroller s ) : base( delegate() { s.SomeScopeFlag = false; } ) {
			 s.SomeScopeFlag = true;
		 }
	 }
	 
	 Storyboard _currentStory = null;
	 List<ThumbnailNode> _thumbs = new List<ThumbnailNode>();
	 /// <summary>
	 /// -1 means no item is targeted, so the first ScrollTo to any valid index is never skipped as
	 /// a repeat.
	 /// </summary>
	 int _targetIndex = -1;
	 double _itemsContainerLeftMargin = 10.0;
	 public bool bPaused = false;

	 public albumScroller() {
		 this.InitializeComponent();
		 this.Loaded += new RoutedEventHandler( albumScroller_Loaded );
	 }

	 void albumScroller_Loaded( object sender, RoutedEventArgs e ) {
		 StackPanel itemsContainer = UIUtil.FindChild<StackPanel>( this.listboxAlbums, "itemsContainer" );
		 if( itemsContainer != null )
			 _itemsContainerLeftMargin = itemsContainer.Margin.Left;
	 }

	 public bool Paused {
		 get { return bPaused; }
		 set { bPaused = value; }
	 }
	 
	 public void setThumbs( List<ThumbnailNode> lst ) {
		 _thumbs = lst;
		 AlbumScrollerBox.ItemsSource = _thumbs;
		 onUpdateSliderData( lst.Count );
	 }

	 public bool SimpleMode {
		 get { return scrollSlider.Visibility != Visibility.Visible ; }
	 }
	 
	 public void setPhotos( string[] photos ) {
		 scrollSlider.Visibility = Visibility.Hidden;
		 darkener.Visibility = Visibility.Collapsed;
		 
		 try {
			 List<ThumbnailNode> nodes = new List<ThumbnailNode>();
			 foreach( string photo in photos ) {
				 ThumbnailNode node = ThumbnailNode.Get( photo, _photosCacheID );
				 if( node != null ) {
					 node.Size = 35;
					 node.Name = string.Empty;
					 nodes.Add( node );
				 }
			 }

			 setThumbs( nodes );
		 } catch( Exception e ) {
			 Util.OnError(e);
		 }
	 }

	 public void SetAlbums( Album[] albums ) {
		 try {
			 List<ThumbnailNode> nodes = new List<ThumbnailNode>();
			 foreach( Album album in albums ) {
				 string source = null;
				 // An empty album yields a null source, which is still passed to ThumbnailNode.Get
				 // keyed by the album ID that SetActiveAlbum later matches.
				 if( album.AllFiles.Length > 0 )
					 source = album.AllFiles[_random.Next( album.AllFiles.Length )];
				 ThumbnailNode node = ThumbnailNode.Get( source, album.ID);
				 if( node != null ) {
					 node.Name = album.Name;
					 node.Size = 75;
					 nodes.Add( node );
				 }
			 }

			 setThumbs( nodes );
		 } catch( Exception e ) {
			 Util.OnError( e );
		 }
	 }

	 public void SetActiveAlbum( Guid albumID ) {
		 for( int i = 0; i < AlbumScrollerBox.Items.Count; i++ ) {
			 if( (AlbumScrollerBox.Items[i] as ThumbnailNode).ID == albumID ) {
				 ScrollTo( i );
				 break;
			 }
		 }
	 }

	 void onUpdateSliderData( int nItems ) {
		 scrollSlider.TickFrequency = 1;
		 scrollSlider.LargeChange = 1;
		 scrollSlider.SmallChange = 1;
		 // One slider step per item; for example, five items give a range of 0 to 4.
		 scrollSlider.Maximum = nItems - 1;
		 scrollSlider.Minimum = 0;
		 scrollSlider.IsMoveToPointEnabled = true;
	 }
	 
	 public ListBox AlbumScrollerBox {
		 get { return listboxAlbums; }
	 }

	 void setSelectedBorderOpacity( double opacity ) {
		 ListBoxItem lbi = (ListBoxItem) listboxAlbums.ItemContainerGenerator.ContainerFromIndex( _targetIndex );
		 setBorderOpacity( opacity, lbi );
	 }

	 void setBorderOpacity( double opacity, ListBoxItem lbi ) {
		 if( lbi != null ) {
			 Border border = UIUtil.FindChild<Border>( lbi, _itemContainerName );
			 if( border != null )
				 border.Opacity = opacity;
		 }
	 }

	 void UnSetSelection() {
		 for( int j = 0; j < this.listboxAlbums.Items.Count; j++ ) {
			 ListBoxItem lbi = this.listboxAlbums.ItemContainerGenerator.ContainerFromIndex( j ) as ListBoxItem;
			 setBorderOpacity( _defaultItemOpacity, lbi );
		 }

		 listboxAlbums.UnselectAll();
	 }

	 void stopAnims() {
		 if( _currentStory != null ) {
			 _currentStory.Stop();
			 _currentStory = null;
		 }
	 }

	 public void ScrollTo( int idx ) {
		 try {
			 if( _targetIndex == idx )
				 return;

			 if( idx < 0 || idx >= _thumbs.Count )
				 return;

			 stopAnims();

			 if( !SimpleMode ) {
				 batcherWindow.MainWindow.selectAlbum( _thumbs[idx].ID );
				 UnSetSelection();
			 }

			 // _targetIndex is set before the slider value, so the ValueChanged handler sees the
			 // same index and returns instead of scrolling again.
			 _targetIndex = idx;
			 scrollSlider.Value = idx;

			 Thickness newMargin = listboxAlbums.Margin;
			 // A negative margin shifts the strip left by one 112-wide item per index plus fixed
			 // offsets; with a container margin of 10, index 3 gives -10 - 56 - 336 = -402.
			 newMargin.Left = -_itemsContainerLeftMargin - 56 - (_targetIndex * _itemWidth);

			 doScrollAnim( newMargin );
		 } catch( Exception e ) {
			 Util.OnError( e );
		 }
	 }
	 
	 void doScrollAnim( Thickness newMargin ) {
		 bool useTime = true;
		 double delta = Math.Abs( newMargin.Left - listboxAlbums.Margin.Left );
		 // With useTime true, the overshoot is the constant 60 rather than scaled by distance,
		 // which makes millisecondsExpansion 240.
		 double fudge = _bounceScaleStatic;
		 if( !useTime )
			 fudge = ( delta * _bounceScaleFactor );

		 int millisecondsExpansion = (int)( fudge * _bounceScaleFactorTime );

		 Storyboard story = new Storyboard();
		 int sign = ( newMargin.Left > listboxAlbums.Margin.Left ) ? 1 : -1;

		 // Simple mode glides straight to the target over ten seconds. Otherwise three chained
		 // steps overshoot by 60 in 240 ms, swing back to 30 short of the target in 120 ms
		 // starting at 240, then settle on it in 60 ms starting at 360.
		 if( SimpleMode )
			 createMarginAnim( story, newMargin, 0, _simpleModeAnimationTime, 0 );
		 else {
			 createMarginAnim( story, newMargin, sign * fudge, millisecondsExpansion, 0 );
			 createMarginAnim( story, newMargin, -sign * fudge / 2, millisecondsExpansion / 2, millisecondsExpansion );
			 createMarginAnim( story, newMargin, 0, millisecondsExpansion / 4, millisecondsExpansion + millisecondsExpansion / 2 );
		 }

		 story.Completed += onScrollAnimCompleted;
		 _currentStory = story;
		 story.Begin();
	 }

	 void createMarginAnim( Storyboard s, Thickness targetMargin, double bounceFudge, int milliseconds, int millisecondsDelay ) {
		 // Thickness is a struct, so this offset only changes the local copy used to build the
		 // animation's To value.
		 targetMargin.Left += bounceFudge;
		 Duration ease = new Duration( new TimeSpan( 0, 0, 0, 0, milliseconds ) );
		 ThicknessAnimation margin = new ThicknessAnimation( targetMargin, ease, FillBehavior.HoldEnd );
		 margin.AccelerationRatio = 0.2;
		 margin.DecelerationRatio = 0.8;
		 margin.BeginTime = new TimeSpan( 0, 0, 0, 0, millisecondsDelay );

		 Storyboard.SetTarget( margin, this.listboxAlbums );
		 Storyboard.SetTargetProperty( margin, new PropertyPath( ListBox.MarginProperty ) );
		 s.Children.Add( margin );

		 targetMargin.Left -= bounceFudge;
	 }

	 public void Reset() {
		 stopAnims();
		 _targetIndex = -1;
		 setThumbs( new List<ThumbnailNode>() );
		 Thickness m = listboxAlbums.Margin;
		 m.Left = 0;
		 listboxAlbums.Margin = m;
	 }

	 protected void onScrollAnimCompleted( object sender, EventArgs e ) {
		 if( SimpleMode ) {
			 if ( !this.Paused ) {
				 // Simple mode ping-pongs: after reaching any item past the first it heads to
				 // index 0, and from index 0 it heads to the last item.
				 int targetIndex = _targetIndex > 0 ? 0 : listboxAlbums.Items.Count - 1;
				 ScrollTo( targetIndex );
			 }
			 
			 return;
		 }

		 ListBoxItem lbi = (ListBoxItem) listboxAlbums.ItemContainerGenerator.ContainerFromIndex( _targetIndex );
		 if( lbi == null ) return;
		 lbi.IsSelected = true;
		 Border border = UIUtil.FindChild<Border>( lbi, _itemContainerName );

		 Storyboard story = new Storyboard();
		 // TimeSpan(6) is six ticks, so the fade is effectively immediate. FillBehavior.Stop drops
		 // the animated value when it ends, which is why onOpacityCompleted sets the opacity to 1
		 // directly.
		 Duration ease = new Duration( new TimeSpan( 6 ) );

		 DoubleAnimation opacity = new DoubleAnimation( 1.0, ease );
		 Storyboard.SetTarget( opacity, border );
		 Storyboard.SetTargetProperty( opacity, new PropertyPath( Border.OpacityProperty ) );
		 opacity.FillBehavior = FillBehavior.Stop;
		 story.Children.Add( opacity );

		 story.Completed += onOpacityCompleted;
		 this._currentStory = story;
		 story.Begin();
	 }

	 void onOpacityCompleted( object sender, EventArgs e ) {
		 setSelectedBorderOpacity( 1.0 );
	 }

	 private void  listboxAlbums_MouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e ) {
		 if( listboxAlbums.SelectedIndex >= 0 )
			 ScrollTo( listboxAlbums.SelectedIndex );
	 }

	 private void scrollSlider_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e ) {
		 if( SimpleMode )
			 return;

		 // Slider values are rounded to the nearest item index before scrolling.
		 int newIdx = (int) Math.Round( e.NewValue, 0 );

		 if( newIdx == _targetIndex )
			 return;

		 ScrollTo( newIdx );
	 }
 }
}
