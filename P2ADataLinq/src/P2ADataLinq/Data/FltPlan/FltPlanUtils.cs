/*
 * Helpers for leg lists: a deep copy that clones each leg into a new list sized to match, plus
 * bounds-checked insert and remove that forward to the plan's display-leg methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    public static class FltPlanUtils
    {
        /// <summary>
        /// 深拷贝一个航路段列表
        /// </summary>
        /// <param name="legs"></param>
        /// <returns></returns>
        public static List<FPLeg> CloneLegs(List<FPLeg> legs)
        {
            // A null list throws on Count, and a null element throws on Clone.
            List<FPLeg> newList = new List<FPLeg>(legs.Count);
            foreach (var leg in legs)
            {
                newList.Add(leg.Clone());
            }
            return newList;
        }

        /// <summary>
        /// 在指定索引处插入一条腿 (Leg)
        /// </summary>
        /// <param name="plan">目标航路</param>
        /// <param name="index">插入位置</param>
        /// <param name="leg">新增腿</param>
        public static void InsertLeg(FltPlan plan, int index, FPLeg leg)
        {
            // Index may equal Count, which appends at the end; RemoveLeg below requires index <
            // Count because no leg exists at Count.
            if (index < 0 || index > plan.DisplayLegs.Count)
                throw new ArgumentOutOfRangeException("Index out of range.");

            plan.InsertDisplayLeg(index, leg);
        }

        /// <summary>
        /// 移除一条腿 (Leg)
        /// </summary>
        /// <param name="plan">目标航路</param>
        /// <param name="index">要移除的位置</param>
        public static void RemoveLeg(FltPlan plan, int index)
        {
            if (index < 0 || index >= plan.DisplayLegs.Count)
                throw new ArgumentOutOfRangeException("Index out of range.");

            plan.RemoveDisplayLegAt(index);
        }
    }
}
