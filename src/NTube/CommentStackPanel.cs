/*
 * Renders one comment as a two-row grid: the text, or a spam notice in its place, above a footer
 * that holds the first author's name and how long ago the comment was updated. Theme styles come
 * from the application resources, and the footer's two auto-width columns keep the name and time
 * side by side on single lines.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace NTube
{
  public class CommentStackPanel: StackPanel
  {
    public CommentStackPanel(Comment comment)
    {
      this.Margin = new Thickness(0, 12, 0, 12);
      Grid commentData = new Grid();
      commentData.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
      commentData.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

      TextBlock textblockComment = new TextBlock();
      Grid.SetRow(textblockComment, 0);
      // Spam comments never show their content, only the fixed notice in the subtle style.
      if(comment.isSpam) {
        textblockComment.Style = (Style)Application.Current.Resources["PhoneTextSubtleStyle"];
        textblockComment.Text = "This has been flagged as spam";
      } else {
        textblockComment.Style = (Style)Application.Current.Resources["PhoneTextNormalStyle"];
        textblockComment.Text = comment.content;
      }
      textblockComment.TextWrapping = TextWrapping.Wrap;

      Grid dataFooter = new Grid();
      dataFooter.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
      dataFooter.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
      Grid.SetRow(dataFooter, 1);

      TextBlock textblockAuthor = new TextBlock();
      dataFooter.Children.Add(textblockAuthor);
      Grid.SetColumn(textblockAuthor, 0);
      // With no authors the name stays empty but keeps its column.
      if(comment.authors.Count() > 0) {
        textblockAuthor.Text = comment.authors[0].name;
      }
      textblockAuthor.Style = (Style)Application.Current.Resources["PhoneTextAccentStyle"];
      textblockAuthor.TextWrapping = TextWrapping.NoWrap;

      TextBlock textblockTimer = new TextBlock();
      dataFooter.Children.Add(textblockTimer);
      Grid.SetColumn(textblockTimer, 1);
      DateTime dateTime = DateTime.Now;
      // The current local time goes to HowLongAgo as a culture-formatted string next to
      // comment.updated.
      textblockTimer.Text = Utilities.HowLongAgo(dateTime.ToString(), comment.updated);
      textblockTimer.Style = (Style)Application.Current.Resources["PhoneTextSubtleStyle"];
      textblockTimer.TextWrapping = TextWrapping.NoWrap;

      commentData.Children.Add(textblockComment);
      commentData.Children.Add(dataFooter);

      this.Children.Add(commentData);
    }
  }
}
