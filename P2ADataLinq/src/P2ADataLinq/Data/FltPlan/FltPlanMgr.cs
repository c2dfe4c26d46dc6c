/*
 * Holds two current flight plans, one GPS and one ATC, and replaces them in three ways. CreateNew*
 * resets a plan to a default. Update* and FileGPSPlanToATC build a clone, edit it and swap it in;
 * FileGPSPlanToATC copies the GPS plan into the ATC slot. Set* installs an object the caller
 * built. Only the clone-and-swap paths increment the version counters, and only the Set* paths
 * raise the change events, so event subscribers and version checkers each see a different subset
 * of changes. Event subscription uses compare-and-swap loops instead of locks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    public sealed class FltPlanMgr
    {
        //
        // 总结:
        //     当前的 GPS 航路（不可为 null）
        private FltPlan cCurrentGPSPlan;

        //
        // 总结:
        //     当前的 ATC 航路（不可为 null）
        private FltPlan cCurrentATCPlan;

        //
        // 总结:
        //     GPS 航路对象的版本号，用于线程安全检查
        private int cGPSVersion;

        //
        // 总结:
        //     ATC 航路对象的版本号，用于线程安全检查
        private int cATCVersion;

        //
        // 总结:
        //     在 GPS 航路变更后触发的事件
        private EventHandler gpsFltPlanChanged;

        //
        // 总结:
        //     在 ATC 航路变更后触发的事件
        private EventHandler atcFltPlanChanged;

        //
        // 总结:
        //     当前的 GPS 航路对象（可修改） 注：若要防御线程修改导致问题，一般在修改之后立刻替换
        public FltPlan CurrentGPSPlan => cCurrentGPSPlan;

        //
        // 总结:
        //     当前的 ATC 航路对象（可修改） 注：若要防御线程修改导致问题，一般在修改之后立刻替换
        public FltPlan CurrentATCPlan => cCurrentATCPlan;

        //
        // 总结:
        //     GPS 航路对象的版本号（仅做一致性检查用）
        public int GPSVersion => cGPSVersion;

        //
        // 总结:
        //     ATC 航路对象的版本号（仅做一致性检查用）
        public int ATCVersion => cATCVersion;

        //
        // 总结:
        //     在 GPS 航路变更后触发的事件
        public event EventHandler GPSFltPlan_Changed
        {
            add
            {
                // Lock-free subscribe: build a combined delegate from a snapshot and publish it
                // only if the field still holds that snapshot; CompareExchange returns the value
                // it actually found, so a concurrent add or remove makes the loop retry against
                // the newer list instead of losing that change.
                EventHandler current = gpsFltPlanChanged;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref gpsFltPlanChanged, updated, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                EventHandler current = gpsFltPlanChanged;
                EventHandler previous;
                do
                {
                    previous = current;
                    // Same retry loop as add; removing a handler that is not in the list leaves
                    // the delegate unchanged, so the exchange succeeds and the loop ends after one
                    // pass.
                    EventHandler updated = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref gpsFltPlanChanged, updated, previous);
                }
                while ((object)current != previous);
            }
        }

        //
        // 总结:
        //     在 ATC 航路变更后触发的事件
        public event EventHandler ATCFltPlan_Changed
        {
            add
            {
                EventHandler current = atcFltPlanChanged;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref atcFltPlanChanged, updated, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                EventHandler current = atcFltPlanChanged;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref atcFltPlanChanged, updated, previous);
                }
                while ((object)current != previous);
            }
        }

        //
        // 总结:
        //     构造函数：创建默认的 GPS 和 ATC 航路
        public FltPlanMgr()
        {
            // Both plans are built here, so CurrentGPSPlan and CurrentATCPlan are non-null once
            // construction finishes; versions start at 0 because the CreateNew* calls never touch
            // them.
            CreateNewGPSFltPlan();
            CreateNewATCFltPlan();
            cGPSVersion = 0;
            cATCVersion = 0;
        }

        //
        // 总结:
        //     创建一个新的 GPS 航路，并重置相关参数
        public void CreateNewGPSFltPlan()
        {
            cCurrentGPSPlan = null;
            cCurrentGPSPlan = new FltPlan
            {
                Identifier = "DefaultGPSPlan"
            };
            cCurrentGPSPlan.State = FltPlanState.New;
            cCurrentGPSPlan.Type = FltPlanType.IFR;
            // CruiseAltitude, PlanGS and DescentRate are seeded from the current aircraft profile
            // when one exists; otherwise they keep whatever FltPlan initialises them to. This
            // reset neither increments GPSVersion nor raises the change event.
            AircraftProfile currentAcftProfile = AircraftProfileMgr.CurrentAcftProfile;
            if (currentAcftProfile != null)
            {
                cCurrentGPSPlan.CruiseAltitude = currentAcftProfile.CruiseAltitude;
                cCurrentGPSPlan.PlanGS = currentAcftProfile.CruiseTAS;
                cCurrentGPSPlan.DescentRate = currentAcftProfile.DescentRate;
            }
        }

        //
        // 总结:
        //     在副本上进行自定义修改，再将结果替换到当前 GPS 航路对象
        // 参数:
        //   editAction:
        //     传入一个 Action，用于编辑副本对象
        public void UpdateGPSPlan(Action<FltPlan> editAction)
        {
            if (editAction == null)
            {
                throw new ArgumentNullException("editAction");
            }

            // The edit runs on the clone, so if editAction or the validation throws,
            // cCurrentGPSPlan is not reassigned and the version stays the same.
            FltPlan fltPlan = cCurrentGPSPlan.Clone();
            editAction(fltPlan);
            ValidateGPSPlan(fltPlan);
            // The new plan is published first and the version incremented after, so a reader can
            // briefly see the new plan alongside the old version number; no change event is raised
            // here.
            Interlocked.Exchange(ref cCurrentGPSPlan, fltPlan);
            Interlocked.Increment(ref cGPSVersion);
        }

        //
        // 总结:
        //     检查新 GPS 航路对象的有效性
        private void ValidateGPSPlan(FltPlan plan)
        {
            // Rejects only null, so any non-null plan produced by the edit is accepted as is.
            if (plan == null)
            {
                throw new ArgumentNullException("newPlan");
            }
        }

        //
        // 总结:
        //     直接替换当前 GPS 航路对象，不经过深拷贝，可以用于外部生成好的新 FltPlan
        public void SetGPSFltPlan(FltPlan newPlan)
        {
            // The outgoing plan gets its retiring hook even when newPlan is null; in that case the
            // current plan is kept, yet the change event still fires.
            if (cCurrentGPSPlan != null)
            {
                OnPlanRetiring(cCurrentGPSPlan);
            }

            if (newPlan != null)
            {
                cCurrentGPSPlan = newPlan;
                OnPlanActivated(cCurrentGPSPlan);
                // A plan without a LegSequencer gets one reloaded; an existing one is handed this
                // plan through BindToPlan.
                if (cCurrentGPSPlan.LegSequencer == null)
                {
                   cCurrentGPSPlan.ReloadLegSequencer();
                }
                else
                {
                   cCurrentGPSPlan.LegSequencer.BindToPlan(cCurrentGPSPlan);
                }
            }

            // Handlers run synchronously on the calling thread after the new plan is stored; this
            // path does not increment GPSVersion.
            gpsFltPlanChanged?.Invoke(this, EventArgs.Empty);
        }

        //
        // 总结:
        //     将当前 GPS 航路内容导出到 ATC，然后在 ATC 端替换
        public void FileGPSPlanToATC()
        {
            // Copies the GPS plan into the ATC slot and bumps ATCVersion; the GPS plan itself
            // stays in place and ATCFltPlan_Changed is not raised.
            FltPlan fltPlan = cCurrentGPSPlan.Clone();
            ValidateATCPlan(fltPlan);
            Interlocked.Exchange(ref cCurrentATCPlan, fltPlan);
            Interlocked.Increment(ref cATCVersion);
        }

        //
        // 总结:
        //     在副本上进行自定义修改，再将结果替换到当前 ATC 航路对象
        // 参数:
        //   editAction:
        //     传入一个 Action，用于编辑副本对象
        public void UpdateATCPlan(Action<FltPlan> editAction)
        {
            if (editAction == null)
            {
                throw new ArgumentNullException("editAction");
            }

            // Mirrors UpdateGPSPlan: clone, edit, null-check, publish, then increment ATCVersion;
            // a throw before the Exchange leaves the ATC plan and its version unchanged.
            FltPlan fltPlan = cCurrentATCPlan.Clone();
            editAction(fltPlan);
            ValidateATCPlan(fltPlan);
            Interlocked.Exchange(ref cCurrentATCPlan, fltPlan);
            Interlocked.Increment(ref cATCVersion);
        }

        //
        // 总结:
        //     检查新 ATC 航路对象的有效性
        private void ValidateATCPlan(FltPlan plan)
        {
            if (plan == null)
            {
                throw new ArgumentNullException("newPlan");
            }
        }

        //
        // 总结:
        //     直接替换当前 ATC 航路对象，不经过深拷贝
        public void SetATCFltPlan(FltPlan newPlan)
        {
            if (cCurrentATCPlan != null)
            {
                OnPlanRetiring(cCurrentATCPlan);
            }

            if (newPlan != null)
            {
                cCurrentATCPlan = newPlan;
                OnPlanActivated(cCurrentATCPlan);
                // Unlike SetGPSFltPlan, an existing LegSequencer is left as it is, and only a
                // missing one is reloaded.
                if (cCurrentATCPlan.LegSequencer == null)
                {
                    cCurrentATCPlan.ReloadLegSequencer();
                }
            }

            // Raised whether or not newPlan was null, and without changing ATCVersion.
            atcFltPlanChanged?.Invoke(this, EventArgs.Empty);
        }

        //
        // 总结:
        //     创建一个新的 ATC 航路，并重置相关参数
        public void CreateNewATCFltPlan()
        {
            cCurrentATCPlan = null;
            cCurrentATCPlan = new FltPlan
            {
                Identifier = "DefaultATCPlan"
            };
            cCurrentATCPlan.State = FltPlanState.New;
            cCurrentATCPlan.Type = FltPlanType.IFR;
            // Same profile seeding as the GPS reset; no event or version change follows.
            AircraftProfile currentAcftProfile = AircraftProfileMgr.CurrentAcftProfile;
            if (currentAcftProfile != null)
            {
                cCurrentATCPlan.CruiseAltitude = currentAcftProfile.CruiseAltitude;
                cCurrentATCPlan.PlanGS = currentAcftProfile.CruiseTAS;
                cCurrentATCPlan.DescentRate = currentAcftProfile.DescentRate;
            }
        }

        //
        // 总结:
        //     用于新设置的 FltPlan 的特殊后处理逻辑
        private void OnPlanActivated(FltPlan plan)
        {
        }

        //
        // 总结:
        //     用于旧 FltPlan 退场前的特殊处理
        private void OnPlanRetiring(FltPlan plan)
        {
        }
    }
}
