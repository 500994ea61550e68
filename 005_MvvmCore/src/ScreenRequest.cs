using System;
using GalaSoft.MvvmLight;

namespace Mvvm.Core
{
    /// <summary>
    /// Represents a screen request facade.
    /// </summary>
    public class ScreenRequest : IEquatable<ScreenRequest>, IViewNavigationControl
    {
        /// <summary>
        /// A thin wrapper; a new one is built per raise, so equality is by Message, not by
        /// reference.
        /// </summary>
        public ScreenRequest(ScreenChangeMessage message)
        {
            Message = message;
        }


        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public ScreenChangeMessage Message { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ScreenRequestType Type => Message.Type;

        /// <summary>
        /// Exposes the message's explicit IViewNavigationControl members, which are not reachable
        /// from the public message type.
        /// </summary>
        public IViewNavigationControl Control => Message;

        /// <summary>
        /// Closes this instance.
        /// </summary>
        /// <param name="viewHost"></param>
        public void OnHidden(IViewNavigation viewHost)
        {
            Control.OnHidden(viewHost);
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        /// <param name="viewHost"></param>
        /// <param name="viewModel"> </param>
        /// <param name="isReshow"></param>
        public void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            Control.OnShow(viewHost, viewModel, isReshow);
        }

        public ViewModelBase ViewModel
        {
            get { return Message.GetViewModel(); }
            // Writes through the interface so the stored value is the one GetViewModel returns.
            set { Control.ViewModel = value; }
        }

        public IView View
        {
            get { return Control.View; }
            set { Control.View = value; }
        }

        /// <summary>
        /// Indicates whether the show event is a reshow event (a start-up request).
        /// </summary>
        public bool IsReshow { get; set; }

        /// <summary>
        /// Two requests wrapping the same message are equal, so lookups work across separately
        /// created wrappers.
        /// </summary>
        public bool Equals(ScreenRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other)) return true;
            return Equals(Message, other.Message);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ScreenRequest)obj);
        }

        /// <summary>
        /// Hashes the message so the hash code matches Equals, which compares by message.
        /// </summary>
        public override int GetHashCode()
        {
            return Message?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Routes through object.Equals, which handles nulls on either side before calling the
        /// override.
        /// </summary>
        public static bool operator ==(ScreenRequest left, ScreenRequest right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ScreenRequest left, ScreenRequest right)
        {
            return !Equals(left, right);
        }
    }
}
