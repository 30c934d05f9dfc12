/*
 * Models an animation sequence made of frames, a frame rate, a speed factor and a list of key
 * frames. It also holds a list of linked sequences in myCameras. Setting the in sequence, out
 * sequence or end-of-animation callback copies the value to every non-null entry of that list.
 * Each entry's own setter copies it on again, so the value spreads through nested lists. Key
 * frames can be queried by frame index, by part or by part name, with matches appended to a
 * caller's list. They can also be removed by frame, which re-sorts the rest with
 * KeyFrameIndexComparator and resets each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.utils.mesh;
using ni.utils.material;
using ni.utils.str;
using ni.utils.math;
using ni.game.based;
using ni.serialization;
using ni.animation.mesh;

namespace ni.animation.mesh
{
    public class Sequence
    {
        public int myIndex;
        public int myFPS;
        public Frame[] myFrames;

        public float mySpeedCoeff = 1f;

        /// <summary>
        /// Each non-null entry here receives the in, out and end-of-animation values whenever they
        /// are set on this sequence.
        /// </summary>
        public UnorderedList<Sequence> myCameras;

        private Sequence myInSequence = null;

        public Sequence inSequence
        {
            // Reading returns only this sequence's value; only the setter touches the entries in
            // myCameras.
            get { return myInSequence; }
            set
            {
                myInSequence = value;
                if (myCameras != null)
                {
                    for (int i = 0; i < myCameras.Count(); i++)
                    {
                        if (myCameras.Get(i) != null)
                        {
                            myCameras.Get(i).inSequence = value;
                        }
                    }
                }
            }
        }

        private Sequence myOutSequence = null;

        public Sequence outSequence
        {
            get { return myOutSequence; }
            set
            {
                myOutSequence = value;
                if (myCameras != null)
                {
                    for (int i = 0; i < myCameras.Count(); i++)
                    {
                        if (myCameras.Get(i) != null)
                        {
                            myCameras.Get(i).outSequence = value;
                        }
                    }
                }
            }
        }

        private BoolCallback myEndOfAnimation = null;

        public BoolCallback endOfAnimationDelegate
        {
            get { return myEndOfAnimation; }
            set
            {
                myEndOfAnimation = value;
                if (myCameras != null)
                {
                    for (int i = 0; i < myCameras.Count(); i++)
                    {
                        if (myCameras.Get(i) != null)
                        {
                            myCameras.Get(i).endOfAnimationDelegate = value;
                        }
                    }
                }
            }
        }

        public UnorderedList<KeyFrame> myKeyFrames = null;
        public int myFramesCountForComposite;
        private static KeyFrameIndexComparator myKeyFrameIndexComparator = new KeyFrameIndexComparator();
        public Str myMainSequenceName = null;

        /// <summary>
        /// Returns 0 when there are no key frames, otherwise the largest myFrame. For frames 3, 7
        /// and 5 it returns 7.
        /// </summary>
        public int getLastKeyFrameIndex()
        {
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return 0;
            // Starts at -1, so if every key frame is at or below -1 the result is -1 rather than
            // 0.
            int result = -1;
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                var keyFrame = myKeyFrames.Get(i);
                if (keyFrame.myFrame > result)
                {
                    result = keyFrame.myFrame;
                }
            }
            return result;
        }

        public void removeKeyFrames(int frameIndex)
        {
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return;

            // Walks from the end so that removing at i does not shift entries still waiting to be
            // checked. Removing frame 2 from frames [2, 5, 2] deletes both copies.
            for (int i = myKeyFrames.Count() - 1; i >= 0; i--)
            {
                if (myKeyFrames.Get(i).myFrame == frameIndex)
                {
                    myKeyFrames.RemoveAt(i);
                }
            }

            // Sorting and resetting run whenever the list was non-empty on entry, even if nothing
            // matched or the list is now empty.
            myKeyFrames.Sort(myKeyFrameIndexComparator);
            _resetKeyFrames();
        }

        public void loadKeyFrames(int frameIndex, UnorderedList<KeyFrame> keyFrames)
        {
            // Each overload appends matches to keyFrames without clearing it first. When
            // myKeyFrames is null or empty, the caller's list is left untouched.
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return;
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                var keyFrame = myKeyFrames.Get(i);
                if (keyFrame.myFrame == frameIndex)
                {
                    keyFrames.Add(keyFrame);
                }
            }
        }

        public void loadKeyFrames(MeshAnimator part, UnorderedList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return;
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                var keyFrame = myKeyFrames.Get(i);
                if (keyFrame.myPart == part)
                {
                    keyFrames.Add(keyFrame);
                }
            }
        }

        public void loadKeyFrames(int frameIndex, MeshAnimator part, UnorderedList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return;
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                var keyFrame = myKeyFrames.Get(i);
                if (keyFrame.myPart == part && keyFrame.myFrame == frameIndex)
                {
                    keyFrames.Add(keyFrame);
                }
            }
        }

        public void loadKeyFrames(int frameIndex, Str partName, UnorderedList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.Count() == 0) return;
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                var keyFrame = myKeyFrames.Get(i);
                // Part names are compared with == on Str values.
                if (keyFrame.myPartName == partName && keyFrame.myFrame == frameIndex)
                {
                    keyFrames.Add(keyFrame);
                }
            }
        }

        /// <summary>
        /// Expects myKeyFrames to be non-null, since it reads the count without a null check.
        /// removeKeyFrames calls it only after that check.
        /// </summary>
        public void _resetKeyFrames()
        {
            for (int i = 0; i < myKeyFrames.Count(); i++)
            {
                myKeyFrames.Get(i)._reset();
            }
        }
    }
    /// <summary>
    /// Plain data holder describing one part of a sequence: its names, its animator, whether it is
    /// independent and its time alignment.
    /// </summary>
    public class SequencePart
    {
        public Str mySequenceName;
        public Str myOriginalSequenceName;
        public MeshAnimator mySequencePart;
        public bool myIndependent;
        public SequenceAlignment myTimeAlignment;
    }
    /// <summary>
    /// Orders key frames by ascending myFrame. Equal frames compare as 0, so the sort decides their
    /// relative order, and null entries are not handled.
    /// </summary>
    public class KeyFrameIndexComparator : IComparer<KeyFrame>
    {
        public int Compare(KeyFrame a, KeyFrame b)
        {
            if (a.myFrame > b.myFrame)
                return 1;
            if (a.myFrame == b.myFrame)
                return 0;

            return -1;
        }
    }
}
