/*
 * Builds scrollable list panels whose entries are StackPanels made by StackPanelFactory.Create
 * from videos or comments, stacked as a status line, the entry list and a tappable "more" line.
 * The base class lays out these controls and raises OnItemTap with a tapped entry's Tag. Each
 * subclass sets how many entries AddItem accepts and when Add shows the "more" line. Add appends
 * through AddItem until the cap refuses an item, then either hides the initial "Loading..." status
 * or replaces it with NoItemsFound. Entries build up across Add calls until Clear empties them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace NTube {
  public abstract class CollectionStackPanel : StackPanel {
    public enum ViewStyle { Minimal, Full }
    public ScrollViewer Scrollviewer;
    public ListBox ListBoxItems;
    protected ListBox ListBoxMore;
    public TextBlock TextBlockStatus;
    protected TextBlock TextBlockMore;
    /// <summary>
    /// Set to a DefaultStringProvider by the constructor; Add reads NoItemsFound from it, so a
    /// replacement assigned before Add is used.
    /// </summary>
    public ICollectionStackPanelStrings LocalizedStrings { get; set; }

    public abstract bool AddItem(object item);
    public abstract void Add(IYouTubeCollection collection);
    public abstract IEnumerable<object> GetEnumerator();

    /// <summary>
    /// Hides the inherited Height: code typed as CollectionStackPanel sizes the inner ScrollViewer,
    /// while code typed as a base element sizes the panel itself.
    /// </summary>
    public int Height { set { this.Scrollviewer.Height = value; } }
    /// <summary>
    /// Only FullCollectionStackPanel.Add reads this; false keeps its "more" line hidden even after
    /// a full page.
    /// </summary>
    public bool IsMoreEnabled { get; set; }

    private EventHandler _onItemTap;
    public event EventHandler OnItemTap {
      add {
        _onItemTap += value;
      }
      remove {
        _onItemTap -= value;
      }
    }

    /// <summary>
    /// A height of zero or less lets the ScrollViewer size itself. The status text, entry list and
    /// "more" list all go inside the one ScrollViewer, so they scroll together.
    /// </summary>
    public CollectionStackPanel(bool scrollable, bool tiltable, int height = 0) {
      IsMoreEnabled = true;
      Scrollviewer = new ScrollViewer();
      if(tiltable) {
        Scrollviewer.SetValue(TiltEffect.IsTiltEnabledProperty, true);
      }
      if(!scrollable) {
        Scrollviewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
      }
      if(height > 0) {
        Scrollviewer.Height = height;
      }

      var scrollviewerItems = new StackPanel();
      Scrollviewer.Content = scrollviewerItems;

      this.TextBlockStatus = new TextBlock();
      this.TextBlockStatus.FontSize = (double)Application.Current.Resources["PhoneFontSizeLarge"];
      this.TextBlockStatus.Foreground = (Brush)Application.Current.Resources["PhoneSubtleBrush"];
      this.TextBlockStatus.Margin = new Thickness(12, 0, 12, 0);
      this.TextBlockStatus.FontWeight = System.Windows.FontWeights.Normal;
      this.TextBlockStatus.Visibility = System.Windows.Visibility.Visible;
      this.TextBlockStatus.Text = "Loading...";
      this.TextBlockStatus.TextWrapping = TextWrapping.Wrap;
      scrollviewerItems.Children.Add(this.TextBlockStatus);

      this.ListBoxItems = new ListBox();
      this.ListBoxItems.Tap += ListBoxItem_Tap;
      this.ListBoxItems.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
      scrollviewerItems.Children.Add(this.ListBoxItems);

      // A one-entry ListBox that acts as a tappable button; the full and minimal subclasses hook
      // its Tap.
      this.ListBoxMore = new ListBox();
      this.ListBoxMore.SetValue(TiltEffect.IsTiltEnabledProperty, true);
      scrollviewerItems.Children.Add(this.ListBoxMore);

      var ListBoxMoreStack = new StackPanel();
      ListBoxMoreStack.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
      this.ListBoxMore.Items.Add(ListBoxMoreStack);
      this.TextBlockMore = new TextBlock();
      this.TextBlockMore.Text = "more";
      this.TextBlockMore.Visibility = System.Windows.Visibility.Collapsed;
      this.TextBlockMore.Style = (Style)Application.Current.Resources["PhoneTextExtraLargeStyle"];
      ListBoxMoreStack.Children.Add(this.TextBlockMore);

      LocalizedStrings = new DefaultStringProvider();

      this.Children.Add(Scrollviewer);
    }

    /// <summary>
    /// Counts built entries, so an item that AddItem refused is never counted.
    /// </summary>
    public int Count() { return ListBoxItems.Items.Count(); }
    public StackPanel ElementAt(int index) { return (StackPanel)ListBoxItems.Items.ElementAt(index); }
    /// <summary>
    /// Casts the entry's Tag to Video, so it is meant for video entries; an index outside
    /// 0..Count()-1 throws from ElementAt.
    /// </summary>
    public Video VideoAt(int index) { return (Video)((StackPanel)ListBoxItems.Items.ElementAt(index)).Tag; }
    /// <summary>
    /// Builds a new collection from each entry's Tag in display order, with the same Video
    /// assumption as VideoAt.
    /// </summary>
    public YouTubeLocalVideoCollection Videos() {
      YouTubeLocalVideoCollection collection = new YouTubeLocalVideoCollection();
      for(int i = 0; i < ListBoxItems.Items.Count(); ++i) {
        collection.Add((Video)((StackPanel)ListBoxItems.Items.ElementAt(i)).Tag);
      }
      return collection;
    }
    public void Clear() {
      ListBoxItems.Items.Clear();
      TextBlockMore.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Handlers receive the selected entry's Tag as sender, not this panel; nothing is raised
    /// without handlers, a selected StackPanel or a Tag.
    /// </summary>
    protected void ListBoxItem_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
      if(_onItemTap != null && ListBoxItems.SelectedItem as StackPanel != null && (ListBoxItems.SelectedItem as StackPanel).Tag != null) {
        StackPanel stackpanel = (StackPanel)ListBoxItems.SelectedItem;
        _onItemTap(stackpanel.Tag, new EventArgs());
      }
    }
  }

  /// <summary>
  /// Fills up to MaxItemsPerListBox entries; its own code never shows the "more" line.
  /// </summary>
  public class PlayListCollectionStackPanel : CollectionStackPanel {
    public PlayListCollectionStackPanel(bool scrollable, bool tiltable, int height = 0)
      : base(scrollable, tiltable, height) {
    }

    public override IEnumerable<object> GetEnumerator() {
      for(int i = 0; i < this.ListBoxItems.Items.Count; ++i) {
        yield return this.ListBoxItems.Items[i];
      }
    }
    /// <summary>
    /// False once the cap is reached, which tells Add to stop reading the source.
    /// </summary>
    public override bool AddItem(object item) {
      if(this.ListBoxItems.Items.Count < Constants.MaxItemsPerListBox) {
        this.ListBoxItems.Items.Add(StackPanelFactory.Create(item));
        return true;
      }
      return false;
    }
    public override void Add(IYouTubeCollection collection) {
      // The status reappears only if the panel is still empty, so an Add that adds nothing to a
      // filled panel leaves it hidden.
      this.TextBlockStatus.Visibility = Visibility.Collapsed;
      foreach(var item in collection.GetEnumerator()) {
        if(!AddItem(item)) break;
      }

      if(ListBoxItems.Items.Count == 0) {
        this.TextBlockStatus.Text = LocalizedStrings.NoItemsFound;
        this.TextBlockStatus.Visibility = Visibility.Visible;
      }
    }
  }

  public class FullCollectionStackPanel : CollectionStackPanel {
    EventHandler _onMoreItemsTap;
    /// <summary>
    /// Raised with this panel as sender when the "more" line is tapped; Add then appends the next
    /// page below existing entries.
    /// </summary>
    public event EventHandler OnMoreItemsTap {
      add {
        _onMoreItemsTap += value;
      }
      remove {
        _onMoreItemsTap -= value;
      }
    }

    public FullCollectionStackPanel(bool scrollable, bool tiltable, int height = 0)
      : base(scrollable, tiltable, height) {
      this.ListBoxMore.Tap += ListBoxMore_Tap;
      this.TextBlockMore.Margin = new System.Windows.Thickness(12, 12, 12, 36);
    }

    public override IEnumerable<object> GetEnumerator() {
      for(int i = 0; i < this.ListBoxItems.Items.Count; ++i) {
        yield return this.ListBoxItems.Items[i];
      }
    }
    public void ListBoxMore_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
      if(_onMoreItemsTap != null) {
        _onMoreItemsTap(this, new EventArgs());
      }
    }
    public override bool AddItem(object item) {
      if(this.ListBoxItems.Items.Count < Constants.MaxItemsPerListBox) {
        this.ListBoxItems.Items.Add(StackPanelFactory.Create(item));
        return true;
      }
      return false;
    }
    public override void Add(IYouTubeCollection collection) {
      foreach(var item in collection.GetEnumerator()) {
        if(!AddItem(item)) break;
      }

      if(this.ListBoxItems.Items.Count == 0) {
        this.TextBlockStatus.Text = LocalizedStrings.NoItemsFound;
        this.TextBlockStatus.Visibility = Visibility.Visible;
        return;
      }

      this.TextBlockStatus.Visibility = Visibility.Collapsed;
      // "More" needs room below the cap, a page exactly MaxResultsPerQuery long and IsMoreEnabled.
      // Say the cap were 100 and a page 25: a fourth full page reaches 100 and hides the line; a
      // page of 18 hides it at once.
      if(this.ListBoxItems.Items.Count < Constants.MaxItemsPerListBox && collection.Count() == Constants.MaxResultsPerQuery && IsMoreEnabled) {
        this.TextBlockMore.Visibility = Visibility.Visible;
      } else {
        this.TextBlockMore.Visibility = Visibility.Collapsed;
      }
    }
  }

  /// <summary>
  /// Shows at most MaxItemsMinimalView entries; its "more" line raises OnFullViewTap.
  /// </summary>
  public class MinimalCollectionStackPanel : CollectionStackPanel {
    EventHandler _onFullViewTap;
    public event EventHandler OnFullViewTap {
      add {
        _onFullViewTap += value;
      }
      remove {
        _onFullViewTap -= value;
      }
    }

    public MinimalCollectionStackPanel(bool scrollable, bool tiltable, int height = 0)
      : base(scrollable, tiltable, height) {
      this.ListBoxMore.Tap += ListBoxMore_Tap;
    }

    public override IEnumerable<object> GetEnumerator() {
      for(int i = 0; i < this.ListBoxItems.Items.Count; ++i) {
        yield return this.ListBoxItems.Items[i];
      }
    }
    public override bool AddItem(object item) {
      if(this.ListBoxItems.Items.Count < Constants.MaxItemsMinimalView) {
        this.ListBoxItems.Items.Add(StackPanelFactory.Create(item));
        return true;
      }
      return false;
    }
    public override void Add(IYouTubeCollection collection) {
      foreach(var item in collection.GetEnumerator()) {
        if(!AddItem(item)) break;
      }

      if(this.ListBoxItems.Items.Count == 0) {
        this.TextBlockStatus.Text = LocalizedStrings.NoItemsFound;
        this.TextBlockStatus.Visibility = Visibility.Visible;
        return;
      }

      this.TextBlockStatus.Visibility = Visibility.Collapsed;
      // Compares against the whole source: with a limit of 5 and 12 items, 5 enter and the line
      // shows; only Clear hides it again.
      if(this.ListBoxItems.Items.Count >= collection.Count()) {
        return;
      }
      this.TextBlockMore.Visibility = Visibility.Visible;
    }
    public void ListBoxMore_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
      if(_onFullViewTap != null) {
        _onFullViewTap(this, new EventArgs());
      }
    }
  }
}
