/*
 * Banner content that reports whether it is active, runs through an enumerator, takes updates, and
 * passes itself to ContentDisposed.
 */
using System;
using System.Collections;

namespace Landetix.Model
{
    public interface IInformationBarContent
    {
        event Action<IInformationBarContent> ContentDisposed;

        string BannerText { get; }

        bool IsActive ();

        IEnumerator Execute ();

        void Update ();
    }
}
