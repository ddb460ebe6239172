/*
 * Turns a Video or a Comment into its display panel; any other object, including null, throws
 * ArgumentException.
 */
using System;
using System.Windows.Controls;

namespace NTube {
  public static class StackPanelFactory {
    public static StackPanel Create(object obj) {
      if(obj is Video) {
        return new VideoStackPanel((Video)obj);
      } else if(obj is Comment) {
        return new CommentStackPanel((Comment)obj);
      } else {
        throw new ArgumentException();
      }
    }
  }
}
