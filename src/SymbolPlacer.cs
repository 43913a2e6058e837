/*
 * Places drawing symbols where configured embedded parts meet the main beam of a cast-unit or
 * assembly drawing. DoIt walks the sheet's views and, for each one accepted by HandleThisView,
 * switches the model work plane to the view's display coordinate system and finds the main beam of
 * the topmost assembly. It then runs four steps in a fixed order: remove earlier symbols tagged
 * with the program name, build pPlane and cPlane in BreakMainBeam, rebuild the embeds list in
 * BreakHolesSmart, and insert symbols in ManageHoleFromBeam. The planes and the embed list are
 * instance state shared between these steps and are overwritten for every view, so
 * ManageHoleFromBeam only sees results computed for the same view.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using drawing = Tekla.Structures.Drawing;
using DrawTools;
using DrawTools.Core;
using static DrawTools.Core.Constants;


internal sealed class SymbolPlacer : DrawingDefinerBase
{
	/// <summary>
	/// Used only at the end of DoIt, to save the active drawing after symbols were added.
	/// </summary>
	private drawing.DrawingHandler drawingHandler;
	private List<Part> models;
	/// <summary>
	/// The two planes are set by BreakMainBeam, one on each side of the beam solid. In
	/// ManageHoleFromBeam, a hit on pPlane selects the cast-side symbol and a hit on cPlane selects
	/// the mold-side symbol.
	/// </summary>
	private GeometricPlane pPlane;
	private GeometricPlane cPlane;
	/// <summary>
	/// Set to 0.26 in the constructor. It is the gap between the beam solid and each side plane,
	/// and the half-length scale of the probe segment in IsSecondaryContainThisChildPart.
	/// </summary>
	private double symbolScaleOff;
	private List<DrawingPart> drawingParts = new List<DrawingPart>();
	/// <summary>
	/// Holds the embedded parts found for the current view. DoIt clears it before BreakHolesSmart
	/// fills it, and every add path skips a part whose identifier is already listed.
	/// </summary>
	private List<EmbedEntry> embeds = new List<EmbedEntry>();
	/// <summary>
	/// Settings are read from file and written straight back. param returns the shared
	/// CreateSymbolsDefs instance, so every later method reads these same loaded values.
	/// </summary>
	public SymbolPlacer(drawing.DrawingHandler drd)
	{
		drawingHandler = drd;
		models = new List<Part>();
		// Inserted symbols are tagged with this value, and RemoveExistingDrawingObjects uses it to
		// find symbols from an earlier run.
		udaProgramNameValue = param.ProgramName;
		param.ReadFromFile();
		param.SaveToFile();
		symbolScaleOff = 0.26;
	}
	#region User Properties
	/// <summary>
	/// Marks symbols as the drawing object type that RemoveExistingDrawingObjects may delete.
	/// </summary>
	protected override void FillDrawingObjectsRemoveList()
	{
		drawingObjectsModuleRemoveList.Add(DrawingObjectTypes.SYMBOL);
	}

	/// <summary>
	/// Returns the singleton on every access rather than caching it in a field.
	/// </summary>
	CreateSymbolsDefs param
	{
		get
		{
			return CreateSymbolsDefs.GetInstance();
		}
	}
	#endregion
	#region Methods
	public override void DoIt(drawing.Drawing drw, bool saveWorkInTool)
	{
		// Any other drawing type gets a logged error and is left unchanged.
		if (!(drw is drawing.CastUnitDrawing) && !(drw is drawing.AssemblyDrawing))
		{
			InformationLog.AddError(StringTable.GetString(24584), LogItemInformationType.NOTHING);
			return;
		}

		bool drawingChanged = false;
		Model model = new Model();
		// The caller's work plane is saved here and restored on both the normal path and the
		// exception path.
		TransformationPlane originalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
		try
		{
			model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
			TransformationPlane globalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

			drawing.DrawingObjectEnumerator views = drw.GetSheet().GetViews();
			while (views.MoveNext())
			{
				drawing.View view = views.Current as drawing.View;
				// Only views that HandleThisView accepts for the configured front view name are
				// processed.
				if (view != null && HandleThisView(view, param.NameOfFrontView))
				{
					// Model geometry is read in the view's display coordinates, so the
					// intersection points computed later can be passed directly to the drawing
					// symbol as positions in this view.
					model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(view.DisplayCoordinateSystem));
					// The identifier comes from the cast unit or the assembly, depending on the
					// drawing type.
					Identifier identifier = drw is drawing.CastUnitDrawing ? (drw as drawing.CastUnitDrawing).CastUnitIdentifier : (drw as drawing.AssemblyDrawing).AssemblyIdentifier;
					// GetMainParentAssembly climbs to the topmost assembly first. If that
					// assembly's main part is not a Beam, nothing is removed or placed for this
					// view.
					Beam mainPart = GetMainParentAssembly((Assembly)model.SelectModelObject(identifier)).GetMainPart() as Beam;
					if (mainPart != null)
					{
						// A non-short-circuit | is used so removal always runs, and drawingChanged
						// stays true once any view has set it.
						drawingChanged = RemoveExistingDrawingObjects(view.GetAllObjects(), udaProgramNameValue) | drawingChanged;
						BreakMainBeam(model, view, mainPart);
						// Clearing between BreakMainBeam and BreakHolesSmart keeps embeds found
						// for an earlier view out of this view's symbols.
						embeds.Clear();
						BreakHolesSmart(model, view, mainPart);
						drawingChanged = ManageHoleFromBeam(model, mainPart, view) | drawingChanged;
					}
					// The work plane goes back to global before the next view sets its own plane.
					model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
				}
			}
			model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
		}
		catch (Exception ex)
		{
			model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
			InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
		}

		// Nothing is placed or saved unless something changed and the caller asked for the work to
		// be saved. A failed save is logged, not thrown.
		if (drawingChanged && saveWorkInTool)
		{
			drw.PlaceViews();
			if (!drawingHandler.SaveActiveDrawing())
				InformationLog.AddError(StringTable.GetString(25605), LogItemInformationType.NOTHING);
		}
	}

	/// <summary>
	/// Returns the identifiers of beams whose midpoint lies inside the box in X and Y. Non-beam
	/// identifiers are skipped, and a null argument gives an empty list. The while loop runs at
	/// most once and works as a guard.
	/// </summary>
	private List<Identifier> GetIdsByBox(AABB bbox, Model geomOwner, List<Identifier> pIds)
	{
		List<Identifier> outputIds = new List<Identifier>();
		while (pIds != null && bbox != null && geomOwner != null)
		{
			foreach (Identifier id in pIds)
			{
				Beam outobj = geomOwner.SelectModelObject(id) as Beam;
				if (outobj != null)
				{
					// Gives the beam midpoint: the start point plus the unit direction times half
					// the length. For example, start (0,0,0) and end (0,0,4000) give (0,0,2000).
					Point mP = outobj.StartPoint + (new Vector(outobj.EndPoint - outobj.StartPoint).GetNormal() * 0.5 * Distance.PointToPoint(outobj.StartPoint, outobj.EndPoint));
					if (IsPointInBox(mP, bbox))
						outputIds.Add(id);
				}
			}
			break;
		}
		return outputIds;
	}

	/// <summary>
	/// Copies the point and the box and sets their Z to 0, so only X and Y decide the result. For
	/// example, the point (50,50,500) is inside the box (0,0,-10)-(100,100,10). Callers pass the
	/// view restriction box, so depth along the view is ignored.
	/// </summary>
	private bool IsPointInBox(Point p, AABB bbox)
	{
		bool output = false;
		while (p != null && bbox != null)
		{
			Point np = new Point(p);
			np.Z = 0.0;
			AABB abbox = new AABB(bbox);
			abbox.MinPoint.Z = 0.0;
			abbox.MaxPoint.Z = 0.0;
			output = abbox.IsInside(np);
			break;
		}
		return output;
	}

	/// <summary>
	/// Scans every model object, without instances, and keeps parts whose name equals the
	/// string-table name or that match any given section criterion. Contains stops duplicates. An
	/// empty section list returns an empty list, because the name check sits inside the loop.
	/// </summary>
	private List<Identifier> GetModelparts(Model mod, List<string> lstSectionName)
	{
		List<Identifier> outputIds = new List<Identifier>();
		ModelObjectEnumerator allobjs = mod.GetModelObjectSelector().GetAllObjects();
		if (allobjs != null)
		{
			allobjs.SelectInstances = false;
			while (allobjs.MoveNext())
			{
				ModelObject rowObject = allobjs.Current;
				Part md = rowObject as Part;
				if (md != null)
				{
					md.Select();
					foreach(string sct in lstSectionName)
					{
						if(md.Name == StringTable.GetString(25707) || IsPartSameByCriteria(mod, md, sct, param.UseSelectionfilterInsteadOfName))
						{
							if (!outputIds.Contains(md.Identifier))
								outputIds.Add(md.Identifier);
						}
					}
				}
			}
		}
		return outputIds;
	}
	/// <summary>
	/// For a part identifier, returns the identifier of its assembly's main part. If the main part
	/// differs from the given part, the method recurses once with the main part's identifier, and
	/// on that call the main part matches itself. If the assembly has no main part, the assembly's
	/// identifier is returned. A null identifier or a non-part object gives null.
	/// </summary>
	private Identifier GetMainPartByIdentifier(Model model, Identifier id)
	{
		Identifier output = null;
		while (id != null)
		{
			ModelObject mObj = model.SelectModelObject(id);
			if (mObj != null && mObj is Part)
			{
				Assembly ppa = (mObj as Part).GetAssembly();
				output = ppa.Identifier;
				ppa.GetAssembly();
				ModelObject mo = ppa.GetMainPart();
				while(mo != null)
				{
					Identifier oMain = mo.Identifier;
					if (oMain.Equals(id))
						return oMain;
					return GetMainPartByIdentifier(model, oMain);
				}
			}
			break;
		}
		return output;
	}

	/// <summary>
	/// Calls itself recursively while GetAssembly returns a parent, and returns the topmost
	/// assembly. A null argument is returned unchanged.
	/// </summary>
	private Assembly GetMainParentAssembly(Assembly assembly)
	{
		Assembly previous = assembly;
		while(previous != null)
		{
			Assembly parent = assembly.GetAssembly();
			if(parent != null)
			{
				return GetMainParentAssembly(parent);
			}
			else
				break;
		}
		return assembly;
	}
	/// <summary>
	/// Fills embeds in two passes. The first covers the subassemblies of the beam's assembly,
	/// including component children. The second covers every part inside the view's restriction
	/// box. Each entry stores the index of the matching lstEmbedName group, and PushHoleFromSIF
	/// later uses that index to pick the symbol.
	/// </summary>
	private void BreakHolesSmart(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View targetView, Tekla.Structures.Model.Part part)
	{
		if (part == null || targetView == null)
			return;
		Tekla.Structures.Model.Part md = part;
		if(md is Beam)
		{
			Beam mb = (Beam)md;
			Solid outputSolid = mb.GetSolid();
			ArrayList collectedIds = new ArrayList();
			Assembly ma = mb.GetAssembly();
			if(!collectedIds.Contains(ma.Identifier.ID))
			{
				collectedIds.Add( ma.Identifier.ID );
				ArrayList subParentAssemblies = ma.GetSubAssemblies();
				ArrayList collectedAssemblies = new ArrayList();
				if(subParentAssemblies.Count > 0)
				{
					foreach(Assembly subassembly in subParentAssemblies)
					{
						// Only parts that are secondaries of this subassembly, or its main part,
						// are taken from the bounding-box search below.
						ArrayList childrens = subassembly.GetSecondaries();
						ArrayList childrenPartIds = new ArrayList();
						foreach(ModelObject child in childrens)
						{
							childrenPartIds.Add(child.Identifier.ID);
						}
						Part subPart = subassembly.GetMainPart() as Part;
						Solid subPartSolid = subPart.GetSolid();
						// The search box is the extent of the subassembly main part's solid, in
						// the current work plane.
						ModelObjectEnumerator containedEnumerator = model.GetModelObjectSelector().GetObjectsByBoundingBox(subPartSolid.MinimumPoint, subPartSolid.MaximumPoint);
						containedEnumerator.SelectInstances = false;
						bool IsContain = false;
						while(containedEnumerator.MoveNext() && !IsContain)
						{
							Part containedPart = containedEnumerator.Current as Part;
							if(containedPart != null && containedPart.Select())
							{
								if(childrenPartIds.Contains(containedPart.Identifier.ID) ||
								   containedPart.Identifier.ID == subPart.Identifier.ID)
								{
									#region Beam
									collectedAssemblies.Add(subassembly.Identifier.ID);
									if(containedPart is Beam)
									{
										for(int j=0;j<param.lstEmbedName.Count;j++)
										{
											// Each lstEmbedName entry is a ';'-separated list of
											// names, and empty pieces are dropped, so "A;B;" gives
											// A and B. All names in one entry share the group
											// index j.
											string[] embednames = param.lstEmbedName[j].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
											for( int s=0;s<embednames.Length;s++ )
											{
												string sectionName = embednames[s];
												// The Exists check keeps the first entry for a part.
												// If a part matches names in two groups, the lower
												// group index wins.
												if ((sectionName == StringTable.GetString(25707) || IsPartSameByCriteria(model, containedPart, sectionName, param.UseSelectionfilterInsteadOfName)) && !embeds.Exists(e => e.part.Identifier.Equals(containedPart.Identifier)))
												{
													EmbedEntry emi = new EmbedEntry();
													emi.part = containedPart;
													emi.component = null;
													emi.embedIndex = j;
													embeds.Add(emi);
												}
											}
										}
									}
									#endregion
								}
							}

							#region Component
							// Parts found through a component keep that component in the entry, so
							// ManageHoleFromBeam uses the component's solid extent instead of the
							// part's.
							Component compo = containedEnumerator.Current as Component;
							if(compo != null)
							{
								compo.Select();
								ModelObjectEnumerator childs = compo.GetChildren();
								childs.SelectInstances = false;
								while(childs.MoveNext())
								{
									Part cp = childs.Current as Part;
									if(cp == null)
										continue;
									if(cp.Select())
									{
										if(childrenPartIds.Contains(cp.Identifier.ID) || cp.Identifier.ID == subPart.Identifier.ID)
										{
											#region Beam
											collectedAssemblies.Add(subassembly.Identifier.ID);
											if(cp is Beam)
											{
												for(int j=0;j<param.lstEmbedName.Count;j++)
												{
													string[] embednames = param.lstEmbedName[j].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
													for( int s=0;s<embednames.Length;s++ )
													{
														string sectionName = embednames[s];
														if ((sectionName == StringTable.GetString(25707) || IsPartSameByCriteria(model, cp, sectionName, param.UseSelectionfilterInsteadOfName)) && !embeds.Exists(e => e.part.Identifier.Equals(cp.Identifier)))
														{
															EmbedEntry emi = new EmbedEntry();
															emi.part = cp;
															emi.component = compo;
															emi.embedIndex = j;
															embeds.Add(emi);
														}
													}
												}
											}
											#endregion
										}
									}
								}
							}
							#endregion
						}
					}
				}
			}
		}
		// The second pass accepts any matching part inside the view's restriction box, even
		// outside the beam's assembly. It stores no component. A part already added in the first
		// pass keeps its first-pass entry.
		ModelObjectEnumerator enumerator = model.GetModelObjectSelector().GetObjectsByBoundingBox(targetView.RestrictionBox.MinPoint, targetView.RestrictionBox.MaxPoint);
		enumerator.SelectInstances = false;
		while(enumerator.MoveNext())
		{
			Part enumeratorbeam = enumerator.Current as Part;
			if(enumeratorbeam == null)
				continue;
			enumeratorbeam.Select();
			for(int i=0;i<param.lstEmbedName.Count;i++)
			{
				string[] embednames = param.lstEmbedName[i].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				for( int s=0;s<embednames.Length;s++ )
				{
					string sectionName = embednames[s];
					if( sectionName == StringTable.GetString(25707) ||
						IsPartSameByCriteria(model,
												enumeratorbeam,
												sectionName,
												param.UseSelectionfilterInsteadOfName))
					{
						bool IsInside = false;
						foreach(EmbedEntry sif in embeds)
						{
							if(sif.part != null &&
								sif.part.Identifier.Equals(enumeratorbeam.Identifier))
							{
								IsInside = true;
							}
						}
						if(IsInside == false)
						{
							EmbedEntry emi;
							emi = new EmbedEntry();
							emi.part = enumeratorbeam;
							emi.component = null;
							emi.embedIndex = i;
							embeds.Add(emi);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The while loop runs at most once, and only for a Beam. For each embed, it builds lines
	/// through the embed's geometry, intersects them with the beam solid, and inserts a symbol at
	/// each intersection point that passes the box and plane tests. It returns true if any symbol
	/// was inserted.
	/// </summary>
	private bool ManageHoleFromBeam( Tekla.Structures.Model.Model model,
									 Tekla.Structures.Model.Part part,
									 Tekla.Structures.Drawing.View targetView )
	{
		bool mbresult = false;
		while( part is Beam )
		{
			Beam mb = (Beam)part;
			Solid existBeamSolid = (part as Beam).GetSolid();
			
			for(int i=0; i<embeds.Count;i++)
			{
				EmbedEntry visible = embeds[i];
				Part vbm = visible.part;
				if(vbm == null)
					continue;
				ArrayList Ips = new ArrayList();
				int embedIndex = visible.embedIndex;
				
				List<IntersectionLine> listIl = new List<IntersectionLine>();
				// Part vbb
				Beam vbb = vbm as Beam;
				if(vbb != null)
				{
					// The direction vector is not normalised, so each end is pushed out by 5000
					// times the beam length. For example, start (0,0,0) and end (0,0,10) give a
					// line from (0,0,-50000) to (0,0,50010), so the line crosses the whole main
					// beam.
					Point extendedStart = new Point( vbb.StartPoint + ( 5000 * new Vector( vbb.StartPoint - vbb.EndPoint ) ) );
					Point extendedEnd = new Point( vbb.EndPoint + ( 5000 * new Vector( vbb.EndPoint - vbb.StartPoint ) ) );
					Ips = existBeamSolid.Intersect(extendedStart, extendedEnd);
					Vector vbbV = new Vector( vbb.EndPoint - vbb.StartPoint );
					if(Ips.Count > 0)
					{
						IntersectionLine il = new IntersectionLine(vbbV, Ips);
						listIl.Add(il);
					}
				}
				
				// Part vbpb
				Brep vbpb = vbm as Brep;
				if(vbpb != null)
				{
					Ips = new ArrayList();
					vbpb.GetCenterLine(false);
					// A temporary copy with depth BEHIND is inserted only to read its reference
					// and center lines, and it is deleted on both paths. If insertion throws or
					// either line is null, this embed is skipped.
					Brep breptointersect = new Brep(vbpb.StartPoint, vbpb.EndPoint);
					pelnovel.Model.CopyPartData(breptointersect, vbpb);
					
					breptointersect.Position.Depth = Position.DepthEnum.BEHIND;
					
					ArrayList iRef = null;
					ArrayList iCen = null;
					
					try
					{
						breptointersect.Insert();
						iRef = breptointersect.GetReferenceLine(false);
						iCen = breptointersect.GetCenterLine(false);
					}
					catch
					{
					
					}
					if(iRef == null ||
						iCen == null)
					{
						breptointersect.Delete();
						continue;
					}
					Point cenPoint = null;
					Point refPoint = null;
					if(iRef.Count > 0 && iCen.Count > 0)
					{
						cenPoint = iCen[0] as Point;
						refPoint = iRef[0] as Point;
					}
					breptointersect.Delete();
					
					if(cenPoint != null && refPoint != null)
					{
						// The line runs through the first center point and the first reference
						// point and is extended 5000 times their distance in both directions.
						Point pointMax = new Point( refPoint + ( 5000 * new Vector( refPoint - cenPoint ) ) );
						Point pointMin = new Point( cenPoint + ( 5000 * new Vector( cenPoint - refPoint ) ) );
						Ips = existBeamSolid.Intersect(pointMax, pointMin);
						Vector vbbV = new Vector( cenPoint - refPoint );
						if(Ips.Count > 0)
						{
							IntersectionLine il = new IntersectionLine(vbbV, Ips);
							listIl.Add(il);
						}
					}
				}
				
				// Part vbpp
				PolyBeam vbpp = vbm as PolyBeam;
				if(vbpp != null)
				{
					// Each contour segment gives its own extended line, and segments that miss the
					// beam solid are skipped.
					foreach(LineSegment ls in GetLinesFromContourPoints(vbpp.Contour.ContourPoints, false))
					{
						Point Pmin = new Point( ls.Point1 + ( 5000 * new Vector( ls.Point1 - ls.Point2 ) ) );
						Point Pmax = new Point( ls.Point2 + ( 5000 * new Vector( ls.Point2 - ls.Point1 ) ) );
						ArrayList intersectPoints = existBeamSolid.Intersect(Pmin, Pmax);
						Vector vbbV = new Vector( ls.Point2 - ls.Point1 );
						if(intersectPoints.Count <= 0)
							continue;
						IntersectionLine il = new IntersectionLine(vbbV, intersectPoints);
						listIl.Add(il);
					}
				}
				
				// Check if beam is parent partment of visible part
				foreach(IntersectionLine il in listIl)
				{
					foreach(Point ip in il.points)
					{
						if(ip == null)
							continue;
						bool pushHole = false;
						Point minCompoint = null;
						Point maxCompoint = null;
						CoordinateSystem ccs = new CoordinateSystem();
						Beam cmb = vbm as Beam;
						PolyBeam cmpb = vbm as PolyBeam;
						Brep cmbrs = vbm as Brep;
						if(cmb != null)
						{
							ccs = cmb.GetCoordinateSystem();
						}
						else if(cmpb != null)
						{
							ccs = cmpb.GetCoordinateSystem();
						}
						if(cmbrs != null)
						{
							ccs = cmbrs.GetCoordinateSystem();
						}
						// The test box is the component's solid extent when the entry has a
						// component, otherwise the part's own solid.
						if(visible.component != null)
						{
							pelnovel.Solid.ComponentSolid cs = new pelnovel.Solid.ComponentSolid(model, visible.component);
							minCompoint = cs.MinimumPoint;
							maxCompoint = cs.MaximumPoint;
						}
						else if(visible.component == null && visible.part != null)
						{
							visible.part.Select();
							Solid cs = visible.part.GetSolid();
							minCompoint = cs.MinimumPoint;
							maxCompoint = cs.MaximumPoint;
						}
						if(minCompoint != null && maxCompoint != null)
						{
							AABB visbox = new AABB(minCompoint, maxCompoint);
							// cv is the signed offset of the point along the pPlane normal.
							// ScanPointIntoSolid then stretches the box by ScanDepth in that
							// direction, so points just outside the embed's extent on that side
							// can still count.
							Vector cv = GetLineNormal2SurfacePlane(il.direction, ip, pPlane);
							ScanPointIntoSolid(ref minCompoint, ref maxCompoint, cv, param.ScanDepth);
							if(pelnovel.Geo.IsPointInsideBoundingBox( ip, minCompoint, maxCompoint ))
							{
								pushHole = true;
							}
						}
						if(pushHole)
						{
							Vector visblev = il.direction;
							// The pPlane test is tried first and leads to the cast-side symbol.
							// Only when it fails is the cPlane test tried, which leads to the
							// mold-side symbol. Either way, the point must also lie in the view's
							// restriction box in X and Y.
							if(IsSecondaryContainThisChildPart(mb, visblev, ip, pPlane))
							{
								if(IsPointInBox(ip, targetView.RestrictionBox))
								{
									mbresult = mbresult | PushHoleFromSIF( targetView, ip, true, embedIndex);
									
								}
							}
							else if(IsSecondaryContainThisChildPart(mb, visblev, ip, cPlane))
							{
								if(IsPointInBox(ip, targetView.RestrictionBox))
								{
									mbresult = mbresult | PushHoleFromSIF( targetView, ip, false, embedIndex);
								}
							}
						}
					}
				}
			}
			break;				
		}
		return mbresult;
	}
	/// <summary>
	/// Moves whichever corner lies farther along the unit vector v by off along v, which extends
	/// the box on that side. For example, with v=(0,0,1), p1.z=0, p2.z=100 and off=50, p2.z becomes
	/// 150. The while loop runs once.
	/// </summary>
	private void ScanPointIntoSolid(ref Point p1, ref Point p2, Vector v, double off)
	{
		bool output = true;
		while(output)
		{
			double pd1 = v.GetNormal().Dot(new Vector(p1));
			double pd2 = v.GetNormal().Dot(new Vector(p2));
			if(!pelnovel.Compare.LT(pd1, pd2))
			{
				p1 = p1 + ( v.GetNormal() * off );
			}
			else
			{
				p2 = p2 + ( v.GetNormal() * off );
			}
			break;
		}
	}
	/// <summary>
	/// Projects the point onto a plane through the origin with the given plane's normal and returns
	/// the vector from that projection to the point, which is the point's component along the
	/// normal. If the projection is null, the original vector is returned.
	/// </summary>
	private Vector GetLineNormal2SurfacePlane(Vector orgnormal, Point cpoint, GeometricPlane plane)
	{
		Vector output = orgnormal;
		GeometricPlane plane_off = new GeometricPlane( new Point(), plane.Normal );
		Point tp = Projection.PointToPlane( cpoint, plane_off );
		while(tp != null)
		{
			output = new Vector( cpoint - tp );
			break;
		}
		return output;
	}
	// Main graph data to define view plane
	private void BreakMainBeam( Tekla.Structures.Model.Model model,
								Tekla.Structures.Drawing.View targetView,
								Tekla.Structures.Model.Part part )
	{
		// pushWallPos selects the side that pPlane faces, and cPlane is placed on the opposite
		// side. Each plane sits symbolScaleOff outside the beam solid's extent along one axis.
		Beam mbm = (Beam)part;
		if( mbm == null )
			return;
		if( mbm != null )
		{
			#region create bodymodelplane
			Point p0 = new Point();
			Point px = new Point();
			Point py = new Point();
			Point p0_ = new Point();
			Point px_ = new Point();
			Point py_ = new Point();
			CoordinateSystem cs = mbm.GetCoordinateSystem();
			pelnovel.SetPlane p = new pelnovel.SetPlane( model ); 
			// The six points are registered with p before Begin. They are filled inside the
			// Begin/End span, and the planes are built from them only after End.
			p.AddPoints( new Tekla.Structures.Geometry3d.Point[] { p0, px, py, p0_, px_, py_ } );
			p.AddModelObjects(new ModelObject[] { mbm });
			p.Begin( cs.Origin, cs.AxisX, cs.AxisY );
			
			int pushWallPos = -1;
			// If the user property is missing, -1 is kept and the default case applies, which
			// gives the same result as case 0 (TOP). Values 0 to 5 map to TOP, BACK, BOTTOM,
			// START, END and FRONT.
			mbm.GetUserProperty( StringTable.GetString(25705), ref pushWallPos );
			CD_SideTypes sidePosition = CD_SideTypes.NONE;
			string scanAxis = string.Empty;
			switch (pushWallPos)
			{
				case 0:
					scanAxis = StringTable.GetString(25723);
					sidePosition = CD_SideTypes.TOP;
					break;
				case 1:
					scanAxis = StringTable.GetString(25720);
					sidePosition = CD_SideTypes.BACK;
					break;
				case 2:
					scanAxis = StringTable.GetString(25723);
					sidePosition = CD_SideTypes.BOTTOM;
					break;
				case 3:
					scanAxis = StringTable.GetString(25723);
					sidePosition = CD_SideTypes.START;
					break;
				case 4:
					scanAxis = StringTable.GetString(25723);
					sidePosition = CD_SideTypes.END;
					break;
				case 5:
					scanAxis = StringTable.GetString(25720);
					sidePosition = CD_SideTypes.FRONT;
					break;
				default:
					scanAxis = StringTable.GetString(25723);
					sidePosition = CD_SideTypes.TOP;
					break;
			}
			List<Point> cPointCache = new List<Point>();
			GetSolidContourScan(model, mbm, ref cPointCache, scanAxis );
			List<LineSegment> tpc = new List<LineSegment>();
			GetLinesFromContourPoints(cPointCache);
			#endregion

			Solid convertedSolid = mbm.GetSolid();
			pPlane = new GeometricPlane();
			cPlane = new GeometricPlane();
			
			switch(sidePosition)
			{
				case CD_SideTypes.TOP:
					// For TOP, pPlane is the plane Y = max Y + 0.26 and cPlane is Y = min Y −
					// 0.26. For example, a solid spanning Y −150 to 150 gives planes at 150.26 and
					// −150.26.
					pelnovel.Geo.CopyPointPosition( p0, new Point(0, convertedSolid.MaximumPoint.Y + symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X + symbolScaleOff, p0.Y, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y, p0.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(0, convertedSolid.MinimumPoint.Y - symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X + symbolScaleOff, p0_.Y, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y, p0_.Z + symbolScaleOff) );
					break;
				case CD_SideTypes.BACK:
					pelnovel.Geo.CopyPointPosition( p0, new Point(0, 0, convertedSolid.MinimumPoint.Z - symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X + symbolScaleOff, p0.Y, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y + symbolScaleOff, p0.Z) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(0, 0, convertedSolid.MaximumPoint.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X + symbolScaleOff, p0_.Y, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y + symbolScaleOff, p0_.Z) );
					break;
				case CD_SideTypes.BOTTOM:
					pelnovel.Geo.CopyPointPosition( p0, new Point(0, convertedSolid.MinimumPoint.Y - symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X + symbolScaleOff, p0.Y, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y, p0.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(0, convertedSolid.MaximumPoint.Y + symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X + symbolScaleOff, p0_.Y, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y, p0_.Z + symbolScaleOff) );
					break;
				case CD_SideTypes.START:
					pelnovel.Geo.CopyPointPosition( p0, new Point(convertedSolid.MinimumPoint.X - symbolScaleOff, 0, 0) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X, p0.Y + symbolScaleOff, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y, p0.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(convertedSolid.MaximumPoint.X + symbolScaleOff, 0, 0) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X, p0_.Y + symbolScaleOff, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y, p0_.Z + symbolScaleOff) );
					break;
				case CD_SideTypes.END:
					pelnovel.Geo.CopyPointPosition( p0, new Point(convertedSolid.MaximumPoint.X + symbolScaleOff, 0, 0) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X, p0.Y + symbolScaleOff, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y, p0.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(convertedSolid.MinimumPoint.X - symbolScaleOff, 0, 0) );
					pelnovel.Geo.CopyPointPosition( px_, new Vector(p0_.X, p0_.Y + symbolScaleOff, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y, p0_.Z + symbolScaleOff) );
					break;
				case CD_SideTypes.FRONT:
					pelnovel.Geo.CopyPointPosition( p0, new Point(0, 0, convertedSolid.MaximumPoint.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X + symbolScaleOff, p0.Y, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y + symbolScaleOff, p0.Z) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(0, 0, convertedSolid.MinimumPoint.Z - symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X + symbolScaleOff, p0_.Y, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y + symbolScaleOff, p0_.Z) );
					break;
				default:
					pelnovel.Geo.CopyPointPosition( p0, new Point(0, convertedSolid.MaximumPoint.Y + symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px, new Point(p0.X + symbolScaleOff, p0.Y, p0.Z) );
					pelnovel.Geo.CopyPointPosition( py, new Point(p0.X, p0.Y, p0.Z + symbolScaleOff) );
					pelnovel.Geo.CopyPointPosition( p0_, new Point(0, convertedSolid.MinimumPoint.Y - symbolScaleOff, 0) );
					pelnovel.Geo.CopyPointPosition( px_, new Point(p0_.X + symbolScaleOff, p0_.Y, p0_.Z) );
					pelnovel.Geo.CopyPointPosition( py_, new Point(p0_.X, p0_.Y, p0_.Z + symbolScaleOff) );
					break;
			}

			p.End();

			// Each plane is built from its origin point and the two offset points beside it, so
			// its normal is the axis that the switch left unchanged.
			pPlane = new GeometricPlane( p0,
										 new Vector(px - p0),
										 new Vector(py - p0) );
			cPlane = new GeometricPlane( p0_,
										 new Vector(px_ - p0_),
										 new Vector(py_ - p0_) );
		}
	}
	/// <summary>
	/// Projects p onto the plane, steps from p toward the projection, and reports whether the
	/// segment from that step point to the projection hits the beam solid. Normalize sets the
	/// direction's length to 0.26, and the multiplication by 0.26 that follows makes the step
	/// 0.0676.
	/// </summary>
	private bool IsParentContainThisChildPart(Beam bm, Point p, GeometricPlane ParentPlane)
	{
		bool PointIn = false;
		if (bm != null && p != null && ParentPlane != null)
		{
			Point projectp = Projection.PointToPlane(p, ParentPlane);
			ArrayList allPoints = new ArrayList();
			if (projectp != null)
			{
				Vector lineDir = new Vector(projectp - p);
				lineDir.Normalize(symbolScaleOff);
				Point baseP = p + (symbolScaleOff * lineDir);
				if (bm.GetSolid().Intersect(baseP, projectp).Count > 0)
				{
					PointIn = true;
				}
			}
		}
		return PointIn;

	}
	/// <summary>
	/// Builds a segment centred on p along lineV, reaching 0.52 to each side, and returns true
	/// whenever that segment crosses the plane. Otherwise it returns false. For example, with p at
	/// Y=150, lineV along Y and the plane at Y=150.26, the segment spans 149.48 to 150.52 and
	/// crosses it.
	/// </summary>
	private bool IsSecondaryContainThisChildPart(Beam bm, Vector lineV, Point p, GeometricPlane ParentPlane)
	{
		bool PointIn = false;
		if (bm != null && p != null && ParentPlane != null)
		{
			if (lineV != null && (Point)lineV != null)
			{
				Point projectp = Projection.PointToPlane(p, ParentPlane);
				Point pInter = Tekla.Structures.Geometry3d.Intersection.LineSegmentToPlane(new LineSegment()
				{
					Point1 = p + (lineV.GetNormal() * (symbolScaleOff * 2)),
					Point2 = p - (lineV.GetNormal() * (symbolScaleOff * 2))
				}, ParentPlane);
				if (pInter != null)
				{
					Vector pInterV = new Vector(pInter - p);
					pInterV.Normalize(symbolScaleOff);
					Point baseP = p + (symbolScaleOff * pInterV);
					if (bm.GetSolid().Intersect(baseP, projectp).Count > 0)
						return true;
				}

				if(pInter != null)
					return true;
			}
		}
		return PointIn;
	}
	/// <summary>
	/// Picks the symbol definition from the cast-side list when the pParentContain flag is true,
	/// otherwise from the mold-side list, using the embed group index. It inserts the symbol at a
	/// trimmed copy of the point and returns true only if the insert succeeded.
	/// </summary>
	private bool PushHoleFromSIF(   Tekla.Structures.Drawing.View targetView,
									Point p,
									bool IsInParentContainRule,
									int sideIndex )
	{
		bool output = false;
		while(true)
		{
			string smbType = string.Empty;
			Point point = new Point(p);
			Trim(ref point);
			try
			{
				if (IsInParentContainRule)
				{
					if (sideIndex < param.lstSymbolCastSide.Count)
						smbType = param.lstSymbolCastSide[sideIndex];
				}
				else
				{
					if (sideIndex < param.lstSymbolMoldSide.Count)
						smbType = param.lstSymbolMoldSide[sideIndex];
				}
				// A definition has the form "name@number", so "sym@3" gives the file "sym" and
				// index 3. An out-of-range index or a value without '@' leaves only one part, so
				// reading smbSplit[1] throws, the catch logs an error, and the method returns
				// false.
				string[] smbSplit = smbType.Split(new char[] { '@' });
				int num = System.Convert.ToInt32(smbSplit[1]);
				drawing.Symbol symbol = new drawing.Symbol(targetView,
				                                  point,
				                                  new drawing.SymbolInfo
				                                  (
					                               	smbSplit[0],
					                               	num
				                               ));
				symbol.Attributes.Height = param.SymbolSize;
				symbol.Attributes.PreferredPlacing = drawing.PreferredSymbolPlacingTypes.PointPlacingType();
				symbol.Attributes.Angle = 0;
				if( symbol.Insert() )
				{
					// The program-name tag lets the next run find and remove this symbol.
					symbol.SetUserProperty( udaProgramName, udaProgramNameValue );
					output = true;
				}
			}
			catch
			{
				InformationLog.AddError(StringTable.GetString(25725), LogItemInformationType.NOTHING);
			}
			break;
		}
		return output;
	}
	#endregion

	/// <summary>
	/// Pairs a line direction with the points where that line crosses the beam solid.
	/// </summary>
	public class IntersectionLine
	{
		public Vector direction;
		public List<Point> points;

		public IntersectionLine()
		{
			points = new List<Point>();
		}

		/// <summary>
		/// Items in the list that are not Points are dropped.
		/// </summary>
		public IntersectionLine(Vector direction, ArrayList intersectPoints) : this()
		{
			this.direction = direction;
			foreach (object item in intersectPoints)
			{
				Point point = item as Point;
				if (point != null)
					points.Add(point);
			}
		}
	}

	/// <summary>
	/// Records one embedded part, the component it was found through or null, and its lstEmbedName
	/// group index. Because this is a struct, entries read from the list are copies.
	/// </summary>
	private struct EmbedEntry
	{
		public Tekla.Structures.Model.Part part;
		public Tekla.Structures.Model.Component component;
		public int embedIndex;
	}
}
