/*
 * Holds the state of a single child overlay, meaning the element to show and whether it is
 * visible, and raises a change event by name through RaisePropertyChangedEvent so bound views can
 * update. ShowChildWindow sets the content and then makes it visible; CloseChildWindow collapses
 * it and then clears the content.
 */
using System.Windows;

namespace TechTool
{
    public class ChildWindowManager : Helpers.ObservableObject
    {
        private static ChildWindowManager instance;
        private FrameworkElement xmlContent;
        private Visibility windowVisibility = Visibility.Collapsed;
        public ChildWindowManager()
        {
            WindowVisibility = Visibility.Collapsed;
            XmlContent = null;
        }
        /// <summary>
        /// Created on first access. The constructor is public, so other instances can still be
        /// made, and they do not share this instance's state.
        /// </summary>
        public static ChildWindowManager Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new ChildWindowManager();
                }
                return instance; 
            }
        }
        public Visibility WindowVisibility
        {
            get
            {
                 return windowVisibility;
            }
            set
            {
                windowVisibility = value;
                RaisePropertyChangedEvent("WindowVisibility");
            }
        }
        public FrameworkElement XmlContent
        {
            get
            {
                return xmlContent;
            }
            set
            {
                xmlContent = value;
                RaisePropertyChangedEvent("XmlContent");
            }
        }

        //Multi-Window System Required Methods
        public void ShowChildWindow(FrameworkElement content)
        {
            XmlContent = content;
            RaisePropertyChangedEvent("XmlContent");
            WindowVisibility = Visibility.Visible;
            RaisePropertyChangedEvent("WindowVisibility");
        }
        public void CloseChildWindow()
        {
            WindowVisibility = Visibility.Collapsed;
            RaisePropertyChangedEvent("WindowVisibility");
            XmlContent = null;
            RaisePropertyChangedEvent("XmlContent");
        }
    }
}
