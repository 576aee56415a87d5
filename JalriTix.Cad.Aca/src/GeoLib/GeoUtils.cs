/*
 * Walls are found as pairs of parallel, non-colinear borders spaced within the configured
 * wall-width range. Each pair becomes a neighbour running from the midpoint of the two borders'
 * start points to the midpoint of their end points, with the spacing as its width. Colinear
 * neighbours of equal rounded width within the maximum opening width are then grouped under a
 * master through MasterKey, and each master is stretched over its subs' end points. All passes
 * read the instance's Settings and change the objects inside the tables they receive.
 */
namespace JalriTix.Cad.Aca.GeoLib
{
    using System;
    using System.Collections;

    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// Turns border lines into wall candidates in three passes meant to run in order:
    /// FindNeighboursFromBorders pairs parallel borders, FindColinearNeighbours groups them under
    /// masters, and ExtendMasterNeighbours stretches each master.
    /// </summary>
    public class GeoUtils
    {
        /// <summary>
        /// Each pass replaces these with the tables it receives and alters the objects inside, so
        /// callers see the results through their own references.
        /// </summary>
        private Borders _myBorderColl;
        private Hashtable _myRatingHash;
        private Neighbours _myNeighbourColl;
        private Settings _mySettings;

        /// <summary>
        /// The default Settings created here supply the limits that every pass reads.
        /// </summary>
        public GeoUtils()
        {
            MySettings = new Settings();
            this._myBorderColl = new Borders();
            this._myNeighbourColl = new Neighbours();
        }

        public Borders MyBorderCollection { get => this._myBorderColl; set => this._myBorderColl = value; }

        public Neighbours MyNeighbourCollection { get => this._myNeighbourColl; set => this._myNeighbourColl = value; }

        public Settings MySettings { get => this._mySettings; set => this._mySettings = value; }

        /// <summary>
        /// Tests every ordered pair of distinct borders. A pair that is parallel, not colinear and
        /// spaced within MinWallWith to MaxWallWith adds a neighbour and sets the sub border's
        /// RelativeKey to the outer border's GetKey.
        /// </summary>
        public void FindNeighboursFromBorders(Borders myBorderCollection, Neighbours myNeighbourCollection)
        {
            if (myBorderCollection == null && MySettings == null && myNeighbourCollection == null)
            {
                return;
            }

            this._myBorderColl = myBorderCollection;
            this._myNeighbourColl = myNeighbourCollection;

            // Keys are cast to double, so any other key type throws. A pair met again in reverse
            // averages the same points and gets the same GetKey, so Neighbours.Add drops it, but
            // the reverse visit still rewrites RelativeKey.
            foreach (double i in this._myBorderColl.Keys)
            {
                BorderObject myBorder = (BorderObject)this._myBorderColl[i];

                foreach (double ii in this._myBorderColl.Keys)
                {
                    if (ii != i)
                    {
                        BorderObject mySubBorder = (BorderObject)this._myBorderColl[ii];

                        if (myBorder.My2DLine.IsParallelTo(mySubBorder.My2DLine) && i != mySubBorder.RelativeKey)
                        {
                            if (!myBorder.My2DLine.IsColinearTo(mySubBorder.My2DLine))
                            {
                                // With the defaults (100 to 600), borders (0,0)-(1000,0) and
                                // (0,200)-(1000,200) are 200 apart, so they pair with a width of
                                // 200; spacings of 50 or 700 are rejected.
                                double iMeter = myBorder.My2DLine.GetDistanceTo(mySubBorder.My2DLine);
                                double iMeterCustom = GeoUtils.GetShortestDistanceBetween2PointSet(myBorder.GetPointSet(), mySubBorder.GetPointSet());

                                if (iMeter <= this._mySettings.SettingsWalls.MaxWallWith && iMeter >= this._mySettings.SettingsWalls.MinWallWith)
                                {
                                    Line2d PerpS = mySubBorder.My2DLine.GetPerpendicularLine(myBorder.My2DLine.StartPoint);
                                    Point2d[] IntPt = myBorder.My2DLine.IntersectWith(PerpS);

                                    if (IntPt != null)
                                    {
                                        foreach (Point2d Pt in IntPt)
                                        {
                                            myBorder.My2DLine.IsOn(Pt);
                                        }
                                    }

                                    // For the example pair this gives the neighbour
                                    // (0,100)-(1000,100).
                                    GeoUtils.GetMiddleBetweenPoints(myBorder, mySubBorder, out var mP, out var mP2);
                                    try
                                    {
                                        NeigbourObject newNeighbourObj = new NeigbourObject(mP, mP2, iMeter);
                                        // If both borders have the same GetKey, the second Add
                                        // throws, and the catch drops the pair before RelativeKey
                                        // is set.
                                        newNeighbourObj.MyBorders.Add(myBorder.GetKey(), myBorder);
                                        newNeighbourObj.MyBorders.Add(mySubBorder.GetKey(), mySubBorder);
                                        mySubBorder.RelativeKey = myBorder.GetKey();
                                        this._myNeighbourColl.Add(newNeighbourObj.GetKey(), newNeighbourObj);
                                    }

                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            myBorderCollection = this._myBorderColl;
            myNeighbourCollection = this._myNeighbourColl;
        }

        private static void GetMiddleBetweenPoints(BorderObject border, BorderObject borderSub, out Point2d pMin, out Point2d pMax)
        {
            pMin = new Point2d((border.MyStartPoint.X + borderSub.MyStartPoint.X) / 2, (border.MyStartPoint.Y + borderSub.MyStartPoint.Y) / 2);
            pMax = new Point2d((border.MyEndPoint.X + borderSub.MyEndPoint.X) / 2, (border.MyEndPoint.Y + borderSub.MyEndPoint.Y) / 2);
        }

        /// <summary>
        /// Each distance becomes a SortedList key, and key 0 is the smallest. A repeated distance
        /// throws on Add and is skipped, which leaves the minimum unchanged. Example:
        /// {(0,0),(10,0)} and {(0,3),(10,3)} give 3, 10.44, 10.44 and 3, and the method returns 3.
        /// An empty set leaves the list empty, so the indexing throws.
        /// </summary>
        private static double GetShortestDistanceBetween2PointSet(Point2dCollection pSetStart, Point2dCollection pSetEnd)
        {
            double iDistance = 0;
            SortedList SortList = new SortedList();
            foreach (Point2d pStart in pSetStart)
            {
                foreach (Point2d pEnd in pSetEnd)
                {
                    try
                    {
                        SortList.Add(pStart.GetDistanceTo(pEnd), null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            iDistance = (double)SortList.GetKeyList()[0];
            if (iDistance < 0)
            {
                iDistance = iDistance * -1;
            }

            return iDistance;
        }

        /// <summary>
        /// Each non-sub neighbour, in table enumeration order, claims every other non-master that
        /// is colinear, within MaxOpeningWidth by GetDistanceTo, and of equal width after rounding
        /// to RoundFactor decimals. That order therefore decides which neighbour becomes master.
        /// </summary>
        public void FindColinearNeighbours(Neighbours myNeighbourCollection)
        {
            if (myNeighbourCollection == null)
            {
                return;
            }

            this._myNeighbourColl = myNeighbourCollection;
            foreach (double i in this._myNeighbourColl.Keys)
            {
                bool checkIfOneSubIsSet = false;
                NeigbourObject myNObj = (NeigbourObject)this._myNeighbourColl[i];
                if (myNObj.IsSubNeighbour)
                {
                }
                else
                {
                    foreach (double ii in this._myNeighbourColl.Keys)
                    {
                        if (ii != i)
                        {
                            NeigbourObject mySubNeighbourObj = (NeigbourObject)this._myNeighbourColl[ii];
                            // Masters are never claimed. A sub can be claimed again by a later
                            // master, which overwrites its MasterKey.
                            if (mySubNeighbourObj.IsMasterNeighbour)
                            {
                                continue;
                            }

                            if (myNObj.My2DLine.IsColinearTo(mySubNeighbourObj.My2DLine) && !myNObj.IsSubNeighbour)
                            {
                                double iMeter = myNObj.My2DLine.GetDistanceTo(mySubNeighbourObj.My2DLine);
                                double iMeterCustom = GeoUtils.GetShortestDistanceBetween2PointSet(myNObj.GetPointSet(), mySubNeighbourObj.GetPointSet());

                                bool bIsOverlapping = false;
                                LineSegment2d myOverlapSegment = (LineSegment2d)myNObj.My2DLine.Overlap(mySubNeighbourObj.My2DLine);
                                if (myOverlapSegment != null)
                                {
                                    bIsOverlapping = true;
                                }

                                // With RoundFactor 2, widths 200.004 and 199.996 both round to 200
                                // and match, while 200.01 and 200 do not.
                                double MasterDist = Math.Round(myNObj.WallWidth, this._mySettings.SettingsGeneral.RoundFactor);
                                double SubDist = Math.Round(mySubNeighbourObj.WallWidth, this._mySettings.SettingsGeneral.RoundFactor);
                                // With the default 1500, (0,100)-(1000,100) and
                                // (2000,100)-(3000,100) are 1000 apart and group; a second segment
                                // starting at 2600 leaves a gap of 1600 and does not.
                                if (iMeter <= this._mySettings.SettingsOpenings.MaxOpeningWidth && MasterDist == SubDist)
                                {
                                    try
                                    {
                                        myNObj.IsMasterNeighbour = true;
                                        mySubNeighbourObj.IsSubNeighbour = true;
                                        checkIfOneSubIsSet = true;
                                        // This equals the master's table key as long as its points
                                        // have not moved since insertion, and
                                        // ExtendMasterNeighbours relies on that match.
                                        mySubNeighbourObj.MasterKey = myNObj.GetKey();
                                        mySubNeighbourObj.IsMasterNeighbour = false;
                                    }

                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }

                // A neighbour that neither claimed nor was claimed becomes a master on its own, so
                // after the pass each neighbour is either a master or a sub.
                if (!checkIfOneSubIsSet && !myNObj.IsSubNeighbour)
                {
                    myNObj.IsMasterNeighbour = true;
                }
            }

            myNeighbourCollection = this._myNeighbourColl;
        }

        /// <summary>
        /// For each master, gathers its own end points and those of every neighbour whose MasterKey
        /// equals the master's table key, then stretches the master over them.
        /// </summary>
        public void ExtendMasterNeighbours(Neighbours myNeighbourCollection)
        {
            if (myNeighbourCollection == null)
            {
                return;
            }

            this._myNeighbourColl = myNeighbourCollection;

            foreach (double i in this._myNeighbourColl.Keys)
            {
                NeigbourObject myNObj = (NeigbourObject)this._myNeighbourColl[i];

                // Finde alle Subs von masterwand
                if (myNObj.IsMasterNeighbour)
                {
                    Hashtable myLinesToExtend = new Hashtable();

                    myLinesToExtend.Add(i, myNObj);

                    foreach (double ii in this._myNeighbourColl.Keys)
                    {
                        if (ii != i)
                        {
                            NeigbourObject mySubNeighbourObj = (NeigbourObject)this._myNeighbourColl[ii];
                            // Unclaimed neighbours keep MasterKey 0, so they join only a master
                            // whose key is 0, such as one on (0,0)-(0,0).
                            if (mySubNeighbourObj.MasterKey == i)
                            {
                                myLinesToExtend.Add(ii, mySubNeighbourObj);
                            }
                        }
                    }

                    Point2dCollection mySetToExtendMaster = new Point2dCollection();
                    foreach (double iSet in myLinesToExtend.Keys)
                    {
                        NeigbourObject iObj = (NeigbourObject)myLinesToExtend[iSet];
                        mySetToExtendMaster.Add(iObj.MyStartPoint);
                        mySetToExtendMaster.Add(iObj.MyEndPoint);
                    }

                    if (mySetToExtendMaster.Count > 0)
                    {
                        // Moving the master's points changes its GetKey, but its table key i and
                        // its subs' MasterKey values stay as they were.
                        this.GetMasterExtends(myNObj, mySetToExtendMaster);
                    }
                }
            }

            myNeighbourCollection = this._myNeighbourColl;
        }

        /// <summary>
        /// Moves the start to any point lying before it along the master's direction, otherwise the
        /// end to any point lying beyond it. For example, master (0,0)-(1000,0) with sub
        /// (1500,0)-(2500,0) ends as (0,0)-(2500,0).
        /// </summary>
        private void GetMasterExtends(NeigbourObject neighbourObj, Point2dCollection pSetMaster)
        {
            // The direction is fixed before any point moves. Each test projects a point onto it
            // relative to the current start or end.
            Vector2d dir = (neighbourObj.MyEndPoint - neighbourObj.MyStartPoint).GetNormal();
            foreach (Point2d p in pSetMaster)
            {
                // Rounding ignores tiny overshoots: at 2 decimals, a point 0.004 before the start
                // rounds to 0 and does not move it. Because each test compares with the current
                // start, the start ends at the point furthest back, and the end likewise ends at
                // the point furthest ahead.
                if (Math.Round((p - neighbourObj.MyStartPoint).DotProduct(dir), this._mySettings.SettingsGeneral.RoundFactor) < 0)
                {
                    neighbourObj.SetStartPoint(p);
                }
                else
                {
                    if (Math.Round((p - neighbourObj.MyEndPoint).DotProduct(dir), this._mySettings.SettingsGeneral.RoundFactor) > 0)
                    {
                        neighbourObj.SetEndPoint(p);
                    }
                }
            }
        }
    }
}
