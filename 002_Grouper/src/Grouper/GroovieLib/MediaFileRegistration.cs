/*
 * Holds RegsiteredMediaExtension objects and disposes them together, unless MakePermanent has
 * emptied the list first.
 */
using System;
using System.Collections;

namespace Grouper.GroovieLib {
    public class MediaFileRegistration : IDisposable {
        ArrayList mRegistered = new ArrayList();

        public MediaFileRegistration() {

        }

        ~MediaFileRegistration() {
            Dispose();
        }

        public void Add(RegsiteredMediaExtension rme) {
            mRegistered.Add(rme);
        }

        public void MakePermanent() {
            // Clears without disposing, so later Dispose calls leave these extensions alone.
            mRegistered.Clear();
        }

        public void Dispose() {
            foreach (RegsiteredMediaExtension rme in mRegistered) {
                rme.Dispose();
            }
            // A repeat Dispose, including the finalizer's, then finds nothing to dispose.
            mRegistered.Clear();
        }
    }
}
