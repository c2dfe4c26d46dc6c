using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>
    /// All members are static, so an instance carries no state.
    /// </summary>
    public class AltitudeHelper
    {
        public AltitudeHelper()
        {

        }


        //-----------------------------------------------------------------

        public struct TodPoint
        {
            /// <summary>
            /// The value -1 means there is no TOD point. IsEmpty checks for a negative value.
            /// </summary>
            public int LegIndex;    // -1 si aucun TOC trouvé
            /// <summary>
            /// This is the fraction from LegIndex toward LegIndex+1. For example, 0.25 is one
            /// quarter of the way along the leg.
            /// </summary>
            public double Fraction; // 0..1 sur le segment [LegIndex -> LegIndex+1]

            public TodPoint(int legNdx)
            {
                LegIndex = legNdx;
                Fraction = 0;
            }

            public bool IsEmpty()
            {
                return LegIndex < 0;
            }


        }

        public struct AltitudeConstraintInfo
        {

            public bool HasConstraint;
            public P2ADataLinq.P2AEnums.AltitudeConstraint Type;
            public int AtAltitude; // pour AtAlt
            public int MinAltitude; // pour Above / Between
            public int MaxAltitude; // pour Below / Between
        }

        /// <summary>
        /// This reads a waypoint's constraint into a struct. The unused fields stay at 0, and
        /// HasConstraint is false when the needed altitude value is missing.
        /// </summary>
        public static AltitudeConstraintInfo GetConstraintAltitudeInfo(Wpt w)
        {
            var info = new AltitudeConstraintInfo
            {

                HasConstraint = false,
                Type = w.AltitudeConstraint,
                AtAltitude = 0,
                MinAltitude = 0,
                MaxAltitude = 0
            };

            // Pas de contrainte structurée -> retourne info vide
            if (w.AltitudeConstraint == P2ADataLinq.P2AEnums.AltitudeConstraint.None)
                return info;

            // With the setting on, airway waypoints count as unconstrained, even if they carry a
            // limit.
            if (AppSettings.IgnoreAirwayAltitudeRestrictions && w.OwnerType == (P2ADataLinq.P2AEnums.WptOwnerType.Airway))
                return info;
            // Choix du champ source
            // Certaines contraintes utilisent FirstAltitude/SecondAltitude, d'autres TopAltitude/BottomAltitude.
            // On implémente la priorité : First/Second si disponibles, sinon Top/Bottom.
            int? a1 = w.FirstAltitude ?? w.TopAltitude;
            int? a2 = w.SecondAltitude ?? w.BottomAltitude;


            switch (w.AltitudeConstraint)
            {
                case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AtAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AtAlt:
                    if (a1.HasValue)
                    {
                        info.HasConstraint = true;
                        info.AtAltitude = a1.Value;
                    }
                    break;

                case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AboveAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AboveAlt:
                    if (a1.HasValue)
                    {
                        info.HasConstraint = true;
                        info.MinAltitude = a1.Value;
                    }
                    break;

                case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BelowAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BelowAlt:
                    if (a1.HasValue)
                    {
                        info.HasConstraint = true;
                        info.MaxAltitude = a1.Value;
                    }
                    break;
                case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BetweenAlt1AndAlt2:
                    // Between needs both values. The order they are stored in does not matter,
                    // since Min and Max sort them.
                    if (a1.HasValue && a2.HasValue)
                    {
                        info.HasConstraint = true;
                        info.MinAltitude = Math.Min(a1.Value, a2.Value);
                        info.MaxAltitude = Math.Max(a1.Value, a2.Value);
                    }
                    break;

                // No enum values other than the twelve listed produce a constraint.
                default:
                    // types non gérés -> pas de contrainte structurée
                    break;
            }

            return info;
        }


        /// <summary>
        /// Calcule les altitudes cibles le long du glide final, en descente ou montée.
        /// - pathAngleDeg: angle de descente (ex: 3.0)
        /// - fixIndexAtThreshold: index du point seuil (généralement le dernier non-HP)
        /// - thresholdAltFt: altitude du seuil (ex: TransitionAltitude / ConstraintAltitude / etc.)
        /// </summary>
        public static void ComputeGlidepathAltitudes(
            IList<P2ADataLinq.Data.Wpt> wpts,
            double pathAngleDeg,
            int fixIndexAtThreshold,
            int thresholdAltFt)
        {
            if (wpts == null || wpts.Count == 0) return;

            // Longueur "équivalente" du glide depuis le seuil vers l’arrière
            double rad = pathAngleDeg * Math.PI / 180.0;
            double feetPerNm = 6076.12;
            // At 3 degrees, tan is about 0.0524, which gives about 318 ft per NM.
            double slopeFtPerNm = Math.Tan(rad) * feetPerNm;

            // On part du seuil : altitude déjà acquise (on recommande d’avoir aligné la piste juste avant)
            var thresholdFix = wpts[fixIndexAtThreshold];
            thresholdFix.TargetAltitude = thresholdAltFt;

            // Avance dans le sens inverse (du seuil vers les waypoints précédents)
            for (int i = fixIndexAtThreshold - 1; i >= 0; i--)
            {
                var prev = wpts[i];
                // The distance is straight to the threshold, not summed along the legs. So each
                // earlier waypoint is placed on a single slope through the threshold.
                var nm = prev.Position.DistanceTo(thresholdFix.Position); // distance en NM (Wpt.Position.DistanceTo(...) utilisé ailleurs)
                var altDelta = (int)Math.Round(nm * slopeFtPerNm);

                // ici on part du principe descent glide (plus haut à l’arrière)
                var targetAlt = thresholdAltFt + altDelta;

                prev.TargetAltitude = targetAlt;
            }
        }

        /// <summary>
        /// Waypoints are processed in order, each climbing from the previous target. The result is
        /// clamped to that waypoint's limits, and LegalMin/Max and TargetAltitude are written.
        /// </summary>
        public static void ComputeDepartureTargetAltitudes(
            IList<P2ADataLinq.Data.Wpt> wpts,
            double climbRateFpm,
            double climbGsKts,
            int startAltitude,
            int endAlt
            )
        {
            if (wpts == null || wpts.Count == 0) return;

            // ----- 1) Waypoint initial : start -> premier fix -----
            var first = wpts[0];
            var fConstr = GetConstraintAltitudeInfo(first);

            int minAt1 = startAltitude, maxAt1 = endAlt;

            if (fConstr.HasConstraint)
            {
                switch (fConstr.Type)
                {
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AtAltitude:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AtAlt:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                        minAt1 = fConstr.AtAltitude;
                        maxAt1 = fConstr.AtAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AboveAltitude:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AboveAlt:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                        minAt1 = fConstr.MinAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BelowAltitude:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BelowAlt:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                        maxAt1 = fConstr.MaxAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BetweenAlt1AndAlt2:
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                        minAt1 = fConstr.MinAltitude;
                        maxAt1 = fConstr.MaxAltitude;
                        break;

                    default:
                        minAt1 = startAltitude;
                        maxAt1 = endAlt ;
                        break;
                }
            }
            else
            {
                minAt1 = startAltitude;
                maxAt1 = endAlt ;
            }

            int initAlt1 = startAltitude;

            // Clamping startAltitude to [min, max] raises it to the floor of an Above or At
            // constraint.
            initAlt1 = Math.Max(minAt1, Math.Min(maxAt1, initAlt1));

            first.LegalMinAltitude = minAt1;
            first.LegalMaxAltitude = maxAt1;
            first.TargetAltitude = initAlt1;

            // ----- 2) Cascade progressive : DEPARTURE (montée) -----

            for (int i = 1; i < wpts.Count; i++)
            {
                var prev = wpts[i - 1];
                var cur = wpts[i];

                var cConstr = GetConstraintAltitudeInfo(cur);

                // This caps every upper limit at endAlt. A value of 0 (no limit) also becomes
                // endAlt.
                cConstr.MaxAltitude = Math.Min(cConstr.MaxAltitude <=0 ? endAlt : cConstr.MaxAltitude , endAlt);

                // distance en NM entre prev et cur
                double nm = prev.Position.DistanceTo(cur.Position);

                // deltaFt = vitesse verticale (ft/mn) * temps (minutes)
                // temps = (distance NM / GS kts) * 60 min
                double seconds = climbGsKts > 0 ? (nm / climbGsKts * 60.0) : 0.0;
                double deltaFt = seconds * climbRateFpm;

                int targetAlt = prev.TargetAltitude + (int)Math.Round(deltaFt);

                // ----- 3) Bornes de contrainte locales pour cur -----

                int minAt;
                int maxAt;

                if (!cConstr.HasConstraint)
                {
                    minAt = startAltitude;
                    maxAt = endAlt;
                }
                else
                {

                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AtAltitude:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AtAlt:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            minAt = cConstr.AtAltitude;
                            maxAt = cConstr.AtAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_AboveAltitude:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_AboveAlt:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                            minAt = cConstr.MinAltitude;
                            // An Above constraint gets no upper limit, so the climb can go past
                            // endAlt at that waypoint.
                            maxAt = int.MaxValue;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BelowAltitude:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BelowAlt:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            minAt = startAltitude;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.UserSet_BetweenAlt1AndAlt2:
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            minAt = cConstr.MinAltitude;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        default:
                            minAt = startAltitude;
                            maxAt = endAlt;
                            break;
                    }
                }
                int init = targetAlt;

                init = Math.Max(minAt, Math.Min(maxAt, init));


                cur.LegalMinAltitude = minAt;
                cur.LegalMaxAltitude = maxAt;

                // The clamped value is rounded to 100 ft using 18000 as the third argument, so the
                // stored target may differ slightly from the clamp.
                cur.TargetAltitude = (int)Helper.RoundAltitude(init, 100, 18000);


            }
        }
        /// <param name="beginningAlt">Altitude absolue de départ (MSA) en ft</param>

        public static void ComputeStarTargetAltitudes(IList<P2ADataLinq.Data.Wpt> wpts, double descentRateFpm, double descentGsKts,
            int beginningAlt, int endingAlt
            )
        {
            if(wpts == null || wpts.Count == 0) return;
            int prevMax = beginningAlt;

            // ----- 1) Waypoint initial : arrivée -> premier fix -----

            Wpt first = wpts[0];
            var fConstr = GetConstraintAltitudeInfo(first);

            // Par défaut, paramètres "libres"

            int minAt1 = 0;             // pas de min structurel (0 ft si AGL)
            int maxAt1 = beginningAlt;  // MSA autorisée pour le 1er fix

            if (fConstr.HasConstraint)
            {
                switch (fConstr.Type)
                {
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                        minAt1 = fConstr.AtAltitude;
                        maxAt1 = fConstr.AtAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                        // ex: "AT OR ABOVE 4000"
                        minAt1 = fConstr.MinAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                        // ex: "AT OR BELOW 8000"
                        maxAt1 = fConstr.MaxAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                        minAt1 = fConstr.MinAltitude;
                        maxAt1 = fConstr.MaxAltitude;
                        break;
                }
            }
            // Bornage par MSA / contrainte
            int  upperBound1 = Math.Min(prevMax, maxAt1);
            int lowerBound1 = minAt1;
            // When a floor is above the feasible ceiling, the floor is lowered to the ceiling, so
            // the bounds never invert.
            if(lowerBound1 > upperBound1)
            {
                lowerBound1 = upperBound1;
            }
            int init1 = upperBound1; // en descente, on part sur la borne haute faisable
            init1 = Math.Max(lowerBound1,Math.Min(upperBound1, init1));

            prevMax = upperBound1;

            first.LegalMinAltitude = lowerBound1;
            first.LegalMaxAltitude = upperBound1;
            first.TargetAltitude = init1;

            // ----- 2) Cascade progressive : STAR (descente) -----

            for (int i = 1; i < wpts.Count; i++)
            {
                Wpt prev = wpts[i - 1];
                Wpt cur = wpts[i];

                var cConstr = GetConstraintAltitudeInfo(cur);

                int minAt, maxAt;

                if (!cConstr.HasConstraint)
                {
                    minAt = 0;                // minimum structurel
                    maxAt = beginningAlt;     // pas mieux que MSA initiale, sera recalé par prevMax
                }
                else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            minAt = cConstr.AtAltitude;
                            maxAt = cConstr.AtAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                            minAt = cConstr.MinAltitude;
                            maxAt = beginningAlt; // MSA ou RouteMinimumLimitAltitude plus tard
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            minAt = 0;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            minAt = cConstr.MinAltitude;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        default:
                            minAt = 0;
                            maxAt = beginningAlt;
                            break;
                    }
                }

                // An airport or runway as the final waypoint is pinned to its existing
                // TargetAltitude as both min and max.
                if (i == wpts.Count - 1)
                {
                    if (cur.Tag != null)
                    {
                        if (cur.Tag is P2ADataLinq.DataModel.Airport || cur.Tag is P2ADataLinq.DataModel.Runway)
                        {
                            // le dernier waypoint est l'aéroport : on garde son altitude
                            minAt = cur.TargetAltitude;
                            maxAt = cur.TargetAltitude;
                        }
                    }
                }

                // On ne peut jamais dépasser ce que le waypoint précédent a choisi (prevMax)
                // et on ne peut pas non plus sortir de [minAt, maxAt]
                int upperBound = Math.Min(prevMax, maxAt);
                int lowerBound = minAt;
                if(lowerBound > upperBound)
                {
                    lowerBound = upperBound;
                }
                // Each waypoint starts at the previous target, clamped into its own band.
                int initCandidate = prev.TargetAltitude;

                // l'initial reste dans [lowerBound, upperBound]
                int initAlt = Math.Max(lowerBound, Math.Min(upperBound, initCandidate));

                prevMax = upperBound;

                cur.LegalMinAltitude = lowerBound;
                cur.LegalMaxAltitude = upperBound;
                cur.TargetAltitude = initAlt;
            }

            // ----- 3) Points d'arrivée / runway : fix à endingAlt -----

            Wpt last = wpts.Last();

            int lastMin = last.LegalMinAltitude;
            int lastMax = last.LegalMaxAltitude;
            int lastAlt = Math.Max(lastMin, Math.Min(lastMax, endingAlt));

            // on ne touche pas au dernier waypoint si c'est l'aéroport ou la piste
            if (last.Tag == null || !(last.Tag is P2ADataLinq.DataModel.Airport) && !(last.Tag is P2ADataLinq.DataModel.Runway))
            {
                last.TargetAltitude = lastAlt;
            }

            // ----- 4) Boucle DESCEND arrière (Phase 2 / tentative d'ajustement) -----

            for (int i = wpts.Count - 2; i >= 0; i--)
            {
                Wpt cur = wpts[i];
                Wpt next = wpts[i + 1];

                double nm = cur.Position.DistanceTo(next.Position); 
                // This is minutes, not seconds: 8 NM at 240 kts is 2 min, which at 1500 fpm puts
                // cur 3000 ft above next.
                double seconds = descentGsKts > 0 ? (nm / descentGsKts * 60.0) : 0.0;
                double deltaFt = seconds * descentRateFpm;

                int targetAlt = next.TargetAltitude + (int)Math.Round(deltaFt);
                targetAlt = (int)Helper.RoundAltitude(targetAlt, 100, 18000);

                var cConstr = GetConstraintAltitudeInfo(cur);

                int targetAlt1 = 0; 
                
                // Unconstrained waypoints that already have a target take the descent-profile
                // value. Those with a target of 0 or less go through the switch on their Type.
                if(cur.TargetAltitude > 0 && !cConstr.HasConstraint)
                {
                    //une valeur acceptable je suppose, c'est une fix comme au dessus de la cote.
                    targetAlt1 = targetAlt;
                } else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            targetAlt1 = cConstr.AtAltitude; // on ne touche pas aux fix At
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                       
                            targetAlt1 = Math.Max(cConstr.MinAltitude, targetAlt);
                                break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            targetAlt1 = Math.Min(cConstr.MaxAltitude, targetAlt);
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            int min1 = cConstr.MinAltitude;
                            int max1 = cConstr.MaxAltitude;
                            if(targetAlt < min1)
                            {
                                targetAlt1 = min1;
                            } else if(targetAlt > max1)
                            {
                                targetAlt1 = max1;
                            }
                            else
                            {
                                targetAlt1 = targetAlt;
                            }                       
                            break;
                        default:
                            targetAlt1 = targetAlt;
                            break;
                    }
                }

                // The first waypoint is capped at beginningAlt, not at its LegalMaxAltitude.
                if (i == 0) //on est au premier waypoint, on ne dépasse pas l'altitude de départ
                {
                    cur.TargetAltitude = Math.Max(cur.LegalMinAltitude, Math.Min(targetAlt1, beginningAlt));
                } else
                {
                    // The final clamp keeps every earlier waypoint inside the limits set in the
                    // first pass.
                    cur.TargetAltitude = Math.Max(cur.LegalMinAltitude, Math.Min(cur.LegalMaxAltitude, targetAlt1));
                }
              
            }
        }


        public static void ComputeStarTargetAltitudesOld(IList<P2ADataLinq.Data.Wpt> wpts, double descentRateFpm, double descentGsKts,
           int beginningAlt, int endingAlt
           )
        {
            if (wpts == null || wpts.Count == 0) return;

            int prevMax = beginningAlt;

            // ----- 1) Waypoint initial : arrivée -> premier fix -----

            Wpt first = wpts[0];
            var fConstr = GetConstraintAltitudeInfo(first);

            // Par défaut, paramètres "libres"

            int minAt1 = 0;             // pas de min structurel (0 ft si AGL)
            int maxAt1 = beginningAlt;  // MSA autorisée pour le 1er fix

            if (fConstr.HasConstraint)
            {
                switch (fConstr.Type)
                {
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                        minAt1 = fConstr.AtAltitude;
                        maxAt1 = fConstr.AtAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                        // ex: "AT OR ABOVE 4000"
                        minAt1 = fConstr.MinAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                        // ex: "AT OR BELOW 8000"
                        maxAt1 = fConstr.MaxAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                        minAt1 = fConstr.MinAltitude;
                        maxAt1 = fConstr.MaxAltitude;
                        break;
                }
            }

            // Bornage par MSA / structure
            int upperBound1 = Math.Min(prevMax, maxAt1);
            int lowerBound1 = minAt1;
            if (lowerBound1 > upperBound1)
            {
                lowerBound1 = upperBound1;
            }

            int init1 = upperBound1; // en descente, on part sur la borne haute faisable
            init1 = Math.Max(lowerBound1,Math.Min(upperBound1, init1));

            prevMax = upperBound1;

            first.LegalMinAltitude = lowerBound1;
            first.LegalMaxAltitude = upperBound1;

            first.TargetAltitude = init1;

            // ----- 2) Cascade progressive : STAR (descente) -----

            for (int i = 1; i < wpts.Count; i++)
            {
                Wpt prev = wpts[i - 1];
                Wpt cur = wpts[i];

                var cConstr = GetConstraintAltitudeInfo(cur);

                int minAt, maxAt;

                if (!cConstr.HasConstraint)
                {
                    minAt = 0;                // minimum structurel
                    maxAt = beginningAlt;     // pas mieux que MSA initiale, sera recalé par prevMax
                }
                else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            minAt = cConstr.AtAltitude;
                            maxAt = cConstr.AtAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                            minAt = cConstr.MinAltitude;
                            maxAt = beginningAlt; // MSA ou RouteMinimumLimitAltitude plus tard
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            minAt = 0;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            minAt = cConstr.MinAltitude;
                            maxAt = cConstr.MaxAltitude;
                            break;

                        default:
                            minAt = 0;
                            maxAt = beginningAlt;
                            break;
                    }
                }

                // On ne peut jamais dépasser ce que le précédent a choisi (prevMax)
                // et on ne peut pas non plus sortir de [minAt, maxAt]
                int upperBound = Math.Min(prevMax, maxAt);
                int lowerBound = minAt;
                if (lowerBound > upperBound)
                {
                    lowerBound = upperBound;
                }

                int initCandidate = prev.TargetAltitude;

                // l'initial reste dans [lowerBound, upperBound]
                int initAlt = Math.Max(lowerBound, Math.Min(upperBound, initCandidate));

                prevMax = upperBound;

                cur.LegalMinAltitude = lowerBound;
                cur.LegalMaxAltitude = upperBound;
                cur.TargetAltitude = initAlt;
            }

            // ----- 3) Points d'arrivée / runway : fix à endingAlt -----

            Wpt last = wpts.Last();

            if (last.Tag != null)
            {
                if (last.Tag is P2ADataLinq.DataModel.Airport || last.Tag is P2ADataLinq.DataModel.Runway)
                {
                    // An airport or runway final waypoint is skipped, and the one before it takes
                    // endingAlt.
                    last = wpts.NextToLast(); //on ignore le dernier waypoint, c'est l'aéroport.
                }
            }

            last.TargetAltitude = endingAlt;
            last.LegalMaxAltitude = endingAlt;
            last.LegalMinAltitude = endingAlt;


            // ----- 4) Boucle DESCEND arrière (Phase 2 / tentative d'ajustement) -----

            for (int i = wpts.Count - 2; i >= 0; i--)
            {
                Wpt cur = wpts[i];
                Wpt next = wpts[i + 1];

                double nm = cur.Position.DistanceTo(next.Position);
                double seconds = descentGsKts > 0 ? (nm / descentGsKts * 60.0) : 0.0;
                double deltaFt = seconds * descentRateFpm;

                int targetAlt = next.TargetAltitude + (int)Math.Round(deltaFt);
                targetAlt = (int)Helper.RoundAltitude(targetAlt, 100, 18000);
                // This makes sure the target never rises going backward, even when rounding would
                // push it above the next waypoint.
                targetAlt = Math.Min(targetAlt, next.TargetAltitude);

                var cConstr = GetConstraintAltitudeInfo(cur);

                int targetAlt1 = 0;

                if (cur.TargetAltitude > 0 && !cConstr.HasConstraint)
                {
                    //une valeur acceptable je suppose, c'est une fix comme au dessus de la cote.
                    targetAlt1 = targetAlt;
                }
                else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            targetAlt1 = cConstr.AtAltitude; // on ne touche pas aux fix At
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:

                            targetAlt1 = Math.Max(cConstr.MinAltitude, targetAlt);
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            targetAlt1 = Math.Min(cConstr.MaxAltitude, targetAlt);
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            int min1 = cConstr.MinAltitude;
                            int max1 = cConstr.MaxAltitude;
                            int candidate = Math.Min(targetAlt, next.TargetAltitude);
                            if (candidate > max1)
                            {
                                targetAlt1 = max1;
                            }
                            else if (candidate >= min1)
                            {
                                targetAlt1 = candidate;
                            }
                            else
                            {
                                targetAlt1 = min1;
                            }
                            break;
                        default:
                            targetAlt1 = targetAlt;
                            break;
                    }
                }

                if (i == 0)
                {
                    // The first waypoint is always set to beginningAlt.
                    cur.TargetAltitude = beginningAlt;
                }
                else
                {
                    cur.TargetAltitude = Math.Max(cur.LegalMinAltitude, Math.Min(cur.LegalMaxAltitude, targetAlt1));
                }


            }
        }

        /// <param name="descentGsKts">GS moyenne de descente (ex: 250)</param>
        public static void ComputeApproachTargetAltitudes(List<Wpt> Wpts, double descentRateFpm, double descentGsKts, int startFloor, int startCeiling)
        {
            if (Wpts == null || Wpts.Count == 0) return;
            int count = Wpts.Count;
            int floor = startFloor;
            int ceiling = startCeiling;
            List<Wpt> trueWpts = new List<Wpt>();

            trueWpts.AddRange(Wpts);
            // Null waypoints and waypoints without a Position are left out of the work list. The
            // removal count that comes back is not used afterward.
            var rmsRes = trueWpts.RemoveAll(w => w == null || w.Position == null);
            count = trueWpts.Count;


            for (int i = 0; i < count; i++)
            {
                Wpt cur = trueWpts[i];
                var cConstr = GetConstraintAltitudeInfo(cur);

                // The first waypoint, when it has no constraint, reaches the default branch and
                // takes startFloor and startCeiling.
                if (!cConstr.HasConstraint && i > 0)
                {
                    floor = trueWpts[i - 1].LegalMinAltitude;
                    ceiling = trueWpts[i - 1].LegalMaxAltitude;
                }
                else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            floor = cConstr.AtAltitude;
                            ceiling = cConstr.AtAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                            floor = cConstr.MinAltitude;
                            ceiling = int.MaxValue;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            floor = 0;
                            ceiling = cConstr.MaxAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            floor = cConstr.MinAltitude;
                            ceiling = cConstr.MaxAltitude;
                            break;

                        default:
                            floor = startFloor;
                            ceiling = startCeiling;
                            break;
                    }
                }
                cur.LegalMinAltitude = floor;
                cur.LegalMaxAltitude = ceiling;
            }

            Wpt last = trueWpts[count - 1];
            // Clamping LegalMin within its own range reduces to LegalMin, so the last waypoint
            // sits at its floor.
            last.TargetAltitude = Math.Max(last.LegalMinAltitude, Math.Min(last.LegalMaxAltitude, last.LegalMinAltitude));

            //on ne touche plus le last.

            for (int i = count - 2; i >= 0; i--)
            {
                Wpt cur = trueWpts[i];
                Wpt next = trueWpts[i + 1];

                double nm = cur.Position.DistanceTo(next.Position);
                // This is minutes: NM over knots times 60. With a GS of 0 or less the leg adds no
                // height.
                double seconds = descentGsKts > 0 ? (nm / descentGsKts * 60.0) : 0.0;
                double deltaFt = seconds * descentRateFpm;
                int p = next.TargetAltitude + (int)Math.Round(deltaFt);

                var cConstr = GetConstraintAltitudeInfo(cur);

                int targetAlt;

                if (!cConstr.HasConstraint)
                {
                    targetAlt = p;
                }
                else
                {
                    switch (cConstr.Type)
                    {
                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                            targetAlt = cConstr.AtAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                            // An Above constraint uses its floor directly, ignoring the profile
                            // value p.
                            targetAlt = cConstr.MinAltitude;
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                            targetAlt = Math.Min(cConstr.MaxAltitude, p);
                            break;

                        case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                            targetAlt = Math.Max(cConstr.MinAltitude, Math.Min(cConstr.MaxAltitude, p));
                            break;

                        default:
                            targetAlt = p;
                            break;
                    }
                }
                // The result is capped at LegalMax and rounded to 100 ft, passing this waypoint's
                // TransitionAltitude to the rounding helper.
                cur.TargetAltitude = (int)Helper.RoundAltitude(Math.Min(cur.LegalMaxAltitude, targetAlt), 100, trueWpts[i].TransitionAltitude);

            }
        }

        /// <param name="descentGsKts">GS moyenne de descente (ex: 250)</param>
        public static void ComputeApproachTargetAltitudesOld(IList<P2ADataLinq.Data.Wpt> wpts,
            double descentRateFpm, double descentGsKts)
        {
            if (wpts == null || wpts.Count == 0) return;

            // 1) Le dernier point = runway -> typiquement 1500 ft
            var last = wpts[wpts.Count - 1];

            var lastConstr = GetConstraintAltitudeInfo(last);


            if (lastConstr.HasConstraint)
            {
                switch (lastConstr.Type)
                {
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                        last.TargetAltitude = lastConstr.AtAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                        last.TargetAltitude = lastConstr.MinAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                        last.TargetAltitude = lastConstr.MaxAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                        // plutôt "au min structurel" (la valeur la plus basse)
                        last.TargetAltitude = lastConstr.MinAltitude;
                        break;
                }
            }
            else
            {
                // Pas de contrainte struct sur le dernier : 1500 ft si aucune altitude cible
                if (last.TargetAltitude <= 0) last.TargetAltitude = 1500;
            }

            // 2) Descendre à rebours : altitude idéale depuis le suivant (GS/VS), bornée par la contrainte

            for (int i = wpts.Count - 2; i >= 0; i--)
            {
                var cur = wpts[i];
                var prev = wpts[i + 1];

                // distance en NM entre cur et prev (GeoPoint methods used elsewhere in class)
                double nm = cur.Position.DistanceTo(prev.Position);

                // deltaFt = vitesse verticale (ft/mn) * temps (minutes)
                // temps = (distance NM / GS kts) * 60 min
                double seconds = descentGsKts > 0 ? (nm / descentGsKts * 60.0) : 0.0;
                double deltaFt = seconds * descentRateFpm;

                int finalAlt = prev.TargetAltitude + (int)Math.Round(deltaFt);

                var cConstr = GetConstraintAltitudeInfo(cur);


                if (!cConstr.HasConstraint)
                {
                    cur.TargetAltitude = (int)Helper.RoundAltitude(finalAlt, 100, 18000);
                    continue;
                }

                // Types not listed, such as ATC_ and UserSet_, leave the current TargetAltitude
                // unchanged.
                switch (cConstr.Type)
                {
                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AtAltitude:
                        cur.TargetAltitude = cConstr.AtAltitude;
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.AboveAltitude:
                        cur.TargetAltitude = Math.Max(cConstr.MinAltitude, (int)Helper.RoundAltitude(finalAlt, 100, 18000));
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BelowAltitude:
                        cur.TargetAltitude = Math.Min(cConstr.MaxAltitude, (int)Helper.RoundAltitude(finalAlt, 100, 18000));
                        break;

                    case P2ADataLinq.P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2:
                        cur.TargetAltitude = Math.Max(cConstr.MinAltitude, Math.Min(cConstr.MaxAltitude, (int)Helper.RoundAltitude(finalAlt, 100, 18000)));
                        break;
                }
            }
        }

        /// <summary>
        /// Garde les waypoints SID sous currentAlt (plus celui qui les précède), retrouve le point cible,
        /// calcule la distance nécessaire pour descendre de currentAlt à l'altitude cible
        /// et retourne le segment (et la fraction sur ce segment) où commencer la descente.
        /// </summary>
        public static TodPoint ComputeTodPoint(double currentAlt,
                                       List<Wpt> Wpts,
                                       int targetIndex,
                                       double descentRateFpm,
                                       double gsKts)
        {
            TodPoint todpointresult = new TodPoint(-1);

            if (Wpts == null || Wpts.Count < 2)
                return todpointresult;

            if (descentRateFpm <= 0 || gsKts <= 0)
                return todpointresult; // impossible de calculer la descente

            List<Wpt> targetWpts = new List<Wpt>();

            // This is the Skip overload that takes a predicate. Only SID waypoints already below
            // currentAlt are dropped.
            var trueWpts = Wpts
            .Skip(w => w.OwnerType == P2ADataLinq.P2AEnums.WptOwnerType.SID && w.TargetAltitude < currentAlt)
            .ToList();

            targetWpts.AddRange(trueWpts);
            // When anything was dropped, the waypoint just before the first kept one is put back
            // at index 0. That gives the first remaining leg a starting point. The insert needs
            // targetWpts to be non-empty and that waypoint to have a predecessor in Wpts.
            if(trueWpts.Count < Wpts.Count && targetWpts.Count > 0 && Wpts.IndexOf(targetWpts.First()) > 0)
            {

                int res = targetWpts.InsertAndRepairWpts(0, Wpts[Wpts.IndexOf(targetWpts.First()) - 1], false);
            }

            if (targetWpts.Count < 2)
                return todpointresult;

            // targetIndex refers to Wpts. It is matched here and converted to its index in the
            // filtered list.
            int targetNdx = targetWpts.FindIndex(w => w.Matches(Wpts[targetIndex]));

            if (targetNdx == -1) return todpointresult; // aucun point trouvé

            targetIndex = targetNdx;

            // --- sécurité si le point cible est le premier ---
            if (targetIndex <= 0)
                return todpointresult;

            double targetAlt = targetWpts[targetIndex].TargetAltitude;
            // When the target is already at the current altitude, there would be no descent to
            // plan. So the target is moved to 2500 ft above the last waypoint's target, capped at
            // currentAlt and rounded.
            if (targetAlt == currentAlt)
            {
                targetAlt = Helper.RoundAltitude(Math.Min(currentAlt, targetWpts.Last().TargetAltitude + 2500), 100, 18000);
            }

            // If that fallback still equals currentAlt, the destination airport's MSA is used
            // instead, when a plan and destination exist.
            if(targetAlt == currentAlt)
            {
                if(DataMgr.GPSFltPlan != null)
                {
                    if(DataMgr.GPSFltPlan.DestinationAirport != null)
                    {
                        targetAlt = DataMgr.GPSFltPlan.DestinationAirport.MSA;
                    }
                }
            }

            // --- calcul du temps (min) pour passer de currentAlt à targetAlt
            double altDiff = currentAlt - targetAlt; // ft
            // Despite the names, this is a duration in minutes: feet divided by feet per minute.
            // The next line divides knots by 60 to get NM per minute, so with a 6000 ft loss at
            // 2000 fpm and 300 kts, that is 3 min and 15 NM.
            double timeSec = altDiff / descentRateFpm; // min

            // --- distance parcourue (NM)
            double distNM = gsKts / 60d * timeSec;

            // accumulation des distances jusqu'à targetIndex
            double cum = 0.0;
            for (int i = 0; i < targetIndex; i++)
            {
                cum += targetWpts[i].Position.DistanceTo(targetWpts[i + 1].Position);
            }

            // --- distance où commencer à descendre
            double startDistFromTarget = cum - distNM; // distance restante du point cible au TOD

            // If the descent needs more distance than the route to the target offers, no point is
            // reported and LegIndex stays at -1.
            if (startDistFromTarget <= 0.0)
            {
                // Descente déjà entamée
                todpointresult.LegIndex = -1;
                todpointresult.Fraction = 0;
                return todpointresult;
            }

            // --- on cherche le segment du TOD
            double distAccum = startDistFromTarget;
            for (int i = 0; i < targetIndex; i++)
            {
                double seg = targetWpts[i].Position.DistanceTo(targetWpts[i + 1].Position);
                if (distAccum <= seg)
                {
                    // Ce segment contient le TOD
                    Wpt trueCurrWpt = targetWpts[i];
                    // The leg index is given in the caller's Wpts list, not the filtered one. For
                    // the reinserted first waypoint, IndexOf finds its position in Wpts.
                    todpointresult.LegIndex = Wpts.IndexOf(trueCurrWpt);
                    // For example, if 3 NM remain on a 12 NM leg, the Fraction is 0.25 along it.
                    todpointresult.Fraction = distAccum / seg;
                    return todpointresult;
                }
                else
                {
                    distAccum -= seg;
                }
            }

            // Si on n’a pas trouvé -> le TOD est au début
            todpointresult.LegIndex = targetIndex - 1;
            todpointresult.Fraction = 1d;
            return todpointresult;
        }


        /// <summary>
        /// Calcule la distance en NM jusqu'au TOD pour une route.
        /// </summary>
        public static double ComputeTodDistanceNm(double currentAlt,
                                                  List<Wpt> Wpts,
                                                  double descentRateFpm,
                                                  double gsKts)
        {
            if (Wpts == null || Wpts.Count == 0)
                return 0d;

            if (descentRateFpm <= 0 || gsKts <= 0)
                return 0d; // impossible de calculer la descente

            List<Wpt> trueWpts = new List<Wpt>();
            trueWpts.AddRange(Wpts.Skip(w => w.OwnerType == P2ADataLinq.P2AEnums.WptOwnerType.SID));

            // First() throws if every waypoint was skipped as SID. A leading waypoint whose
            // identifier contains "Dep." is dropped from the distance sum.
            if(trueWpts.First().Identifier.Contains("Dep."))
            {
                trueWpts.RemoveAt(0);
            }

            // Cherche le premier waypoint avec une altitude cible < currentAlt
            for (int i = 0; i < trueWpts.Count; i++)
            {
                double targetAlt = trueWpts[i].TargetAltitude;

                // Waypoints with no target (0 or less) or with a target at or above the current
                // altitude are passed over. Only the first one below currentAlt decides the
                // result.
                if (targetAlt <= 0 || targetAlt >= currentAlt)
                    continue;

                // altitude à perdre
                double altDiff = currentAlt - targetAlt;

                // temps en minutes pour perdre cette altitude
                double timeMin = altDiff / descentRateFpm;

                // distance en NM sur ce temps
                double distNm = gsKts / 60.0 * timeMin;

                // accumule la distance jusqu'au point de départ
                double cumDist = 0.0;
                for (int j = 0; j < i; j++)
                {
                    cumDist += trueWpts[j].Position.DistanceTo(trueWpts[j + 1].Position);
                }

                double tod = cumDist - distNm;
                // A negative result means the descent should already have begun, so it is clamped
                // to 0.
                return Math.Max(0, tod);
            }

            return 0d; // aucun point trouvé
        }

        /// <summary>
        /// Calcule la distance en NM jusqu'au BOD pour une STAR
        /// </summary>
        public static double ComputeBodDistanceNm(IList<P2ADataLinq.Data.Wpt> wpts, double descentRateFpm, double gsKts)
        {
            // On parcourt les waypoints du dernier au premier
            for (int i = wpts.Count - 1; i >= 0; i--)
            {
                var w = wpts[i];
                var info = GetConstraintAltitudeInfo(w);
                if (info.HasConstraint)
                {
                    // The result is the straight-line distance from the user aircraft to the last
                    // constrained waypoint in the list. The descent rate and GS arguments are not
                    // used.
                    return w.Position.DistanceTo(DataMgr.userAcft.Position);
                }
            }

            return 0; // aucun point trouvé
        }


/// <summary>
/// Path keeps the computed flight-path angle. Speed adjusts the speed instead.
/// </summary>
public enum VnavMode
{
    Path,   // on respecte /fpa
    Speed   // on ajuste la speed
}

public static VnavMode SelectVnavMode(
    double currentAlt,
    double targetAlt,
    double distToTargetNm,
    double commandedFpm,   // ex: targetFpm che Path calcola (es. 760)
    double gsKts,
    double maxFpm          // il valore già convertito in ft/min, positivo
)
{
    // Se siamo troppo vicini al punto di approccio, lasci Path (è area ILS finale)
    if (distToTargetNm <= 0.1)
        return VnavMode.Path;

    // FPA richiesto per arrivare alla quota teorica
    var requiredFpm = AltitudeHelper.ComputeRequiredFpm(currentAlt, targetAlt, distToTargetNm, gsKts);
    // es. requiredFpm = 250 → autopilota costretto a scendere a 250 ft/min

    // condizione VERA: requiredFpm ≤ maxFpm → scendi in Path (FPA)
    // condizione FALSA: requiredFpm > maxFpm → viola la traiettoria → ralenta (Speed)
    if (Math.Abs(requiredFpm) <= maxFpm)
        return VnavMode.Path;

    return VnavMode.Speed;
}



        /// <summary>
        /// Calcola il FPA richiesto per raggiungere targetAlt in distNm mantenendo gsKts.
        /// Ritorna il FPA in ft/min (positivo per risalita, negativo per discesa).
        /// </summary>
        public static double ComputeRequiredFpm(double currentAlt, double targetAlt, double distNm, double gsKts)
        {
            // A distance of 0.01 NM or less, or a GS of 1 kt or less, returns 0 instead of
            // dividing by a near-zero time.
            if (distNm <= 0.01 || gsKts <= 1.0) return 0.0;
            // altitude difference
            double deltaAlt = targetAlt - currentAlt;
            // time in minutes = distance 
            double timeMin = distNm / gsKts * 60.0; // distance (nm) / (nm/h) * 60
            return deltaAlt / timeMin; // ft/min
        }

        /// <summary>
        /// Calcola la deviazione verticale (ft) rispetto al glide path ideale (pathAngleDeg)
        /// nel piano verticale: quota ideale = targetAltAtFix + vertical_projection(distToTargetNm)
        /// -> vertical_projection = distNm * tan(path) * 6076.12 (ft per NM)
        /// </summary>
        public static double ComputeVdevFt(double currentAlt, double distToTargetNm, double targetAltAtFix, double pathAngleDeg)
        {
            double feetPerNm = 6076.12;
            // tan(angle) * ft per nm = ft * NM per NM
            double projection = Math.Tan(pathAngleDeg * Math.PI / 180.0) * feetPerNm;
            // For example, 5 NM out on a 3 degree path above a 2000 ft fix gives about 3590 ft. A
            // positive result means the aircraft is above the path.
            double expectedAlt = targetAltAtFix + distToTargetNm * projection;
            // Vdev positive => in sopra il path
            return currentAlt - expectedAlt;
        }



    }
}
