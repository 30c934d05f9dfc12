/*
 * Plays extra idle animations at random intervals on top of a base sequence. loadFromJson builds
 * one Animation record per entry of the "animations" array. bind schedules a random-delay job for
 * each record through queue, and each job reschedules itself, so the cycle keeps going until
 * unbind cancels it. Jobs are stored in the entity's WorkBlackboard under the record's animId;
 * queue uses that key to replace an earlier job and unbind uses it to find the job to cancel. An
 * extra animation starts only while the base sequence is current, and an end hook then switches
 * back to the base.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using ni.events;
using ni.game.logic.actions;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ni.game.logic.features
{
    public class IdleAnimationFeature : FeatureBase
    {
        /// <summary>
        /// Per-entry settings: name is the sequence to play, animId is both the blackboard key and
        /// the job name, and rMin/rMax are the bounds passed to CreateRandomDelayJob.
        /// </summary>
        public class Animation
        {
            public Str name;
            public Str animId;
            public int rMin;
            public int rMax;
        }
        private Str myBaseAnimation;
        private bool mySkipBaseIn;
        private UnorderedList<Animation> myAnimations = new UnorderedList<Animation>(8);
        public IdleAnimationFeature()
        {
        }
        public override void loadFromJson(ni.serialization.JsonSerializer json)
        {
            base.loadFromJson(json);

            myBaseAnimation = json.getStr("base");
            // skipBaseIn defaults to false and is passed as the second argument of setSequence
            // when returning to the base sequence.
            mySkipBaseIn = json.getBool("skipBaseIn", false);
            ni.serialization.JsonSerializer.Array arr = json.getArray("animations");
            if (arr != null)
            {
                int cnt = arr.size();
                for (int i = 0; i < cnt; ++i)
                {
                    ni.serialization.JsonSerializer objj = arr.getItem(i);
                    Animation a = new Animation();

                    // The key depends only on the array index. For example, the third entry gets
                    // "idleAnim.2".
                    a.animId      = Str.create("idleAnim."+i);
                    a.name        = objj.getStr("name");
                    a.rMin        = objj.getInt("randMin", 0);
                    // randMin and randMax default to 0 when absent.
                    a.rMax        = objj.getInt("randMax", 0);
                    myAnimations.Add(a);
                }
            }
        }
        /// <summary>
        /// Creates the next delayed job for one animation and stores it on the blackboard,
        /// replacing any previous job under the same key.
        /// </summary>
        private void queue(Events.Entity entity, MeshAnimation mac, Animation animation, WorkBlackboard bbc)
        {
            Job job = Globals.SecondaryTicker.CreateRandomDelayJob(
                animation.rMin, animation.rMax, 
                new VoidAction(() =>
                {
                    // Only interrupts the base sequence. If another extra animation is still
                    // playing, the current name differs, this tick is skipped and the animation
                    // just waits for another random delay.
                    if (mac.Animator.getCurrentSequenceName(false) == myBaseAnimation)
                    {
                        mac.Animator.setSequence(animation.name, false);
                        mac.Animator.setEndAnimationHook(() =>
                        {
                            mac.Animator.setSequence(myBaseAnimation, mySkipBaseIn);
                        });
                    }
                    // Rescheduling happens whether or not the animation played, which keeps the
                    // loop alive until unbind.
                    queue(entity, mac, animation, bbc);
                }), animation.animId.String);

            // When queue runs from inside a firing job, the stored job is the one that just fired.
            Job oldJob = bbc.values.GetValue(animation.animId) as Job;
            if (oldJob != null)
            {
                Globals.SecondaryTicker.CancelJob(oldJob);
            }

            bbc.values.SetValue(animation.animId, job);
        }
        public override void bind(Events.Entity entity)
        {
            base.bind(entity);

            MeshAnimation mac = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            WorkBlackboard bbc = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            int cnt = myAnimations.Count();
            for(int i=0;i<cnt;++i)
            {
                Animation animation = myAnimations.Get(i);
                queue(entity, mac, animation, bbc);
            }
        }
        /// <summary>
        /// Cancels and forgets each stored job before base.unbind, so no later tick restarts the
        /// loop.
        /// </summary>
        public override void unbind(Events.Entity entity)
        {
            WorkBlackboard bbc = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            int cnt = myAnimations.Count();
            for (int i = 0; i < cnt; ++i)
            {
                Animation animation = myAnimations.Get(i);
                Job oldJob = bbc.values.GetValue(animation.animId) as Job;
                if (oldJob != null)
                {
                    Globals.SecondaryTicker.CancelJob(oldJob);
                    bbc.values.Remove(animation.animId);
                }
            }
            
            base.unbind(entity);
        }
    }
}
