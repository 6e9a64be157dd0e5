/*
 * Builds a preview view inside a Revit family document, makes it the document's thumbnail, saves
 * the family and can export a PNG of the view. A constructor loads settings through
 * XMLLoadManager. Execute then picks view settings, deletes earlier preview views and, inside one
 * transaction, builds and configures a new view through SetupView and its Define and Hide helpers.
 * After the commit it saves the family, exports the image and copies the type catalog. Execute
 * sets the categoryType and batchContext fields that the helpers read, so the helpers only behave
 * as intended when called from Execute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PIG.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PIG.Settings;
using PIG.FamilyStorage;
using PIG.Managers;
using PIG.Utils;
using Microsoft.VisualBasic.FileIO;




namespace PIG
{
    /// <summary>
    /// Owns one ImageExportOptions instance, which Dispose releases, so callers should wrap the
    /// manager in a using block.
    /// </summary>
    internal class PIGpreviewManager : IDisposable
    {
        /// <summary>
        /// Set by Execute from the owner family's category. The Hide helpers use it to choose
        /// between permanent hiding (3D) and temporary hiding (other types), and ZoomView uses it
        /// to decide whether to expand the zoom rectangle.
        /// </summary>
        private PIGCategoryType categoryType;
        /// <summary>
        /// Copied from Execute's argument. When true, HideAnnotationCategories sets category
        /// visibility permanently even for non-3D families instead of hiding elements temporarily.
        /// </summary>
        private bool batchContext;

        public ImageExportOptions ImageExportOptions
        {
            get;
            private set;
        }

        /// <summary>
        /// Can be replaced inside Execute by override settings stored in the family. The
        /// replacement stays on this instance, so later Execute calls on the same manager keep
        /// using it.
        /// </summary>
        public PIGSettings PigSettings { get; set; }

        /// <summary>
        /// Applies the fixed export options and loads settings from the cloud store when
        /// loadFromCloud is true, otherwise from the local store.
        /// </summary>
        public PIGpreviewManager(bool loadFromCloud)
        {
            SetDefaultOptions(loadFromCloud);
        }

        /// <summary>
        /// Local settings are loaded by SetDefaultOptions and then replaced by the supplied object.
        /// AutoSave is forced on in the supplied object's general settings.
        /// </summary>
        public PIGpreviewManager(PIGSettings settings)
        {
            SetDefaultOptions(false);
            PigSettings = settings;
            PigSettings.PIGgeneralSettings.AutoSave = true;
        }

        /// <summary>
        /// The export produces PNG files fitted to the page, 500 pixels wide with horizontal fit,
        /// at 150 DPI. The same options object is reused by every SaveExternalImage call.
        /// </summary>
        private void SetDefaultOptions(bool loadFromCloud)
        {
            ImageExportOptions = new ImageExportOptions();
            ImageExportOptions.ZoomType = ZoomFitType.FitToPage;
            ImageExportOptions.ExportRange = ExportRange.SetOfViews;
            ImageExportOptions.HLRandWFViewsFileType = ImageFileType.PNG;
            ImageExportOptions.ShadowViewsFileType = ImageFileType.PNG;
            ImageExportOptions.ImageResolution = ImageResolution.DPI_150;
            ImageExportOptions.PixelSize = 500;
            ImageExportOptions.FitDirection = FitDirectionType.Horizontal;

            if (loadFromCloud)
                PigSettings = XMLLoadManager.LoadCloudSettings();
            else
                PigSettings = XMLLoadManager.LoadLocalSettings();
        }

        /// <summary>
        /// Returns Failed only when the document is not a family. Unsupported categories, an
        /// over-long predicted image path, a null preview view or a missing elevation throw
        /// exceptions instead. With an empty savePath the document is not saved and only the image
        /// is exported beside the current file. compactFile applies to both SaveAs and the in-place
        /// Save.
        /// </summary>
        public Result Execute(Document targetFamilyDocument, string savePath, bool batchContext, bool canUseInternalOverrideSettings = false, bool isDocumentOpen = false, bool compactFile = false)
        {
            if (!targetFamilyDocument.IsFamilyDocument)
                return Result.Failed;

            this.batchContext = batchContext;

            View loadedView = null;

            long ownerFamilyCategoryId = GetOwnerFamilyCategoryId(targetFamilyDocument);
            // The category id must match a named BuiltInCategory member. Otherwise the family is
            // rejected before any settings are read.
            if (!IsValidBuiltInCategory(ownerFamilyCategoryId))
                throw new Exception(Properties.Resources.CategoryNotSupported);


            PIGViewSettings currentPigViewSettings = null;
            categoryType = PIGCategoryInfo.GetPIGCategoryType(ownerFamilyCategoryId);

            // For 3D families the settings are chosen in this order: the 3D view settings stored
            // in the family, the first global override entry whose category list contains the
            // family category, and then the global default 3D settings.
            if (categoryType == PIGCategoryType.ThreeD)
            {
                if (canUseInternalOverrideSettings)
                {
                    // Reading stored settings can fail. Any exception is swallowed, so the global
                    // settings are used as the fallback.
                    try
                    {
                        using (var storage = new PIGFamilySettingsStorage())
                        {
                            var pigSettings = storage.TryLoadSettings(targetFamilyDocument);
                            // Stored settings replace the whole PigSettings only when flagged as
                            // an override. Their 3D view settings are still taken on the next line
                            // even without the flag.
                            if (pigSettings != null && pigSettings.IsOverride)
                                PigSettings = pigSettings;

                            currentPigViewSettings = pigSettings?.PIG3DViewSettings;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (currentPigViewSettings == null)
                {
                    // The first matching override entry wins because of the break. Entry order in
                    // the list therefore decides between overlapping category lists.
                    foreach (PIGOverrideSettings pigPreviewSettings in PigSettings.PIG3DoverrideSettingsList)
                    {
                        if (pigPreviewSettings.ContainsCategory(ownerFamilyCategoryId, out _))
                        {
                            currentPigViewSettings = pigPreviewSettings;
                            break;
                        }
                    }
                }

                if (currentPigViewSettings == null)
                {
                    currentPigViewSettings = PigSettings.PIG3DViewSettings;
                }
            }
            else if (categoryType == PIGCategoryType.TwoD || categoryType == PIGCategoryType.Annotation || categoryType == PIGCategoryType.Truss)
            {
                if (canUseInternalOverrideSettings)
                {
                    try
                    {
                        using (var storage = new PIGFamilySettingsStorage())
                        {
                            var recoveredSettings = storage.TryLoadSettings(targetFamilyDocument);
                            if (recoveredSettings != null && recoveredSettings.IsOverride)
                                PigSettings = recoveredSettings;

                            currentPigViewSettings = recoveredSettings?.PIG2DViewSettings;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (currentPigViewSettings == null)
                {
                    currentPigViewSettings = PigSettings.PIG2DViewSettings;
                }
            }
            else
            {
                // Any other category type, such as Rebar, gets a fresh PIGViewSettings with that
                // class's default values.
                currentPigViewSettings = new PIGViewSettings();
            }

            // Destination path for SaveAs: the save folder plus the current file name. For
            // example, savePath "D:\Lib" and document "C:\A\Door.rfa" give "D:\Lib\Door.rfa".
            string destinationFamilyFileName = savePath + "\\" + Path.GetFileName(targetFamilyDocument.PathName);

            string oldfamilyName = Path.GetFileNameWithoutExtension(targetFamilyDocument.PathName);
            // The view type text used for the length check is the enum name for FloorPlan and the
            // Front, Left and Right elevations. Every other type, including BackElevation, counts
            // as "3D View".
            string viewtype = "3D View";
            if (currentPigViewSettings.PigViewType == PIGViewType.FloorPlan || currentPigViewSettings.PigViewType == PIGViewType.FrontElevation ||
                currentPigViewSettings.PigViewType == PIGViewType.LeftElevation || currentPigViewSettings.PigViewType == PIGViewType.RightElevation)
                viewtype = currentPigViewSettings.PigViewType.ToString();
            // Predicts the exported image name as "<folder>\<family> - <view type> - <view
            // name>.png" and rejects it beyond 260 characters, the classic Windows path limit,
            // before anything in the document changes.
            if ((savePath + "\\" + oldfamilyName + " - " + viewtype + " - " + PigSettings.PIGgeneralSettings.CustomViewName + ".png").Count() > 260)
            {
                throw new Exception(Properties.Resources.DestinationDirectoryExceedsLimit);
            }

            // Runs before the old preview views are deleted, because the active view cannot be
            // deleted. Any preview view that is active or cannot be deleted makes the UI switch to
            // another view first.
            ChangeActiveViewIfNecessary(targetFamilyDocument);

            IList<View> pigViews = GetPIGViews(targetFamilyDocument);


            // Overwrite is enabled so repeated runs into the same folder replace the earlier
            // family file. PreviewViewId is set later, once the new view exists.
            var saveOptionsAs = new SaveAsOptions();
            saveOptionsAs.OverwriteExistingFile = true;
            if (compactFile)
            {
                saveOptionsAs.Compact = true;
            }

            using (var transaction = new Transaction(targetFamilyDocument, Properties.Resources.TransactionDefault))
            {
                transaction.Start();

                // The static mode is reset to Off on every run. It turns On only when an old 3D
                // preview view had preview family visibility on, and it is read before those views
                // are deleted so TurnOnProjectVisibility can carry the state over when no license
                // is present.
                PIGExternalApp.PreviewForSimpleLicenseMode = PreviewFamilyVisibilityMode.Off;

                if (pigViews != null && pigViews.Count() > 0)
                {
                    if (pigViews.Where(z => z.ViewType == ViewType.ThreeD).Where(a => a.TemporaryViewModes.PreviewFamilyVisibility == PreviewFamilyVisibilityMode.On).Any())
                    {
                        PIGExternalApp.PreviewForSimpleLicenseMode = PreviewFamilyVisibilityMode.On;
                    }
                }

                // Old preview views are removed so only the new one remains. Deletion errors are
                // ignored.
                foreach (View pigView in pigViews)
                {
                    if (DocumentValidation.CanDeleteElement(targetFamilyDocument, pigView.Id))
                    {
                        try
                        {
                            targetFamilyDocument.Delete(pigView.Id);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // A view that cannot be deleted but holds the custom name is renamed with
                        // a "1" suffix, for example "Preview" becomes "Preview1". This frees the
                        // name for the new view and stops DefinePlanView and Define3dView from
                        // reusing it.
                        if (pigView.Name == PigSettings.PIGgeneralSettings.CustomViewName)
                        {
                            pigView.Name = pigView.Name + "1";
                        }
                    }
                }

                // The view is created and configured inside the open transaction. A null result
                // aborts with an exception, and the transaction is rolled back when the using
                // block disposes it uncommitted.
                loadedView = SetupView(targetFamilyDocument, categoryType, currentPigViewSettings);
                if (loadedView == null)
                    throw new Exception(Properties.Resources.ViewInvalidOrNull);

                // These hide passes run after SetupView so they act on the final view. Each one
                // reads PigSettings flags and categoryType.
                HideCalculationPoint(loadedView);
                HideInvisibleLines(loadedView);
                HideTextNotes(targetFamilyDocument, loadedView);
                HideSubCategories(loadedView);

                {
                    // The view becomes the thumbnail source only if Revit accepts it for preview.
                    // ForceViewUpdate is called either way.
                    DocumentPreviewSettings previewSettings = targetFamilyDocument.GetDocumentPreviewSettings();
                    if (previewSettings.IsViewIdValidForPreview(loadedView.Id))
                    {
                        previewSettings.PreviewViewId = loadedView.Id;
                        saveOptionsAs.PreviewViewId = loadedView.Id;
                    }
                    previewSettings.ForceViewUpdate(true);
                }

                // Marks the new view in the add-in's storage. GetPIGViews and
                // ChangeActiveViewIfNecessary can then find it on a later run even if it has been
                // renamed.
                using (var storage = new PIGStorage())
                {
                    storage.SetPIGView(loadedView, true);
                }

                transaction.Commit();
            }

            if (!string.IsNullOrWhiteSpace(savePath))
            {
                if (PIGExternalApp.PIGControlledApp != null)
                {
                    // The add-in's own save handlers are detached while this method saves, and
                    // reattached after the save and the image and catalog copies, even when
                    // these fail.
                    PIGExternalApp.PIGControlledApp.DocumentSaving -= PIGExternalApp.ControlledApplication_DocumentSaving;
                    PIGExternalApp.PIGControlledApp.DocumentSavingAs -= PIGExternalApp.ControlledApplication_DocumentSavingAs;
                }

                try
                {
                    // Kept before SaveAs changes PathName, because it is the source path for the
                    // catalog copy.
                    var documentOldPath = targetFamilyDocument.PathName;
                    // When the open document already lives at the destination, it is saved in
                    // place, compacted if requested. In every other case SaveAs writes to the
                    // destination and overwrites any existing file.
                    if (isDocumentOpen && targetFamilyDocument.PathName.Equals(destinationFamilyFileName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (compactFile)
                        {
                            var savecompact = new SaveOptions();
                            savecompact.Compact = true;
                            targetFamilyDocument.Save(savecompact);
                        }
                        else
                            targetFamilyDocument.Save();
                    }
                    else
                    {
                        targetFamilyDocument.SaveAs(destinationFamilyFileName, saveOptionsAs);
                    }

                    // After SaveAs, PathName points to the destination, so the image is written
                    // next to the saved copy.
                    SaveExternalImage(targetFamilyDocument, targetFamilyDocument.PathName, loadedView);
                    SaveCatalogTextFile(documentOldPath, destinationFamilyFileName);
                }
                finally
                {
                    if (PIGExternalApp.PIGControlledApp != null)
                    {
                        PIGExternalApp.PIGControlledApp.DocumentSaving += PIGExternalApp.ControlledApplication_DocumentSaving;
                        PIGExternalApp.PIGControlledApp.DocumentSavingAs += PIGExternalApp.ControlledApplication_DocumentSavingAs;
                    }
                }
            }
            else
            {
                // Without a save folder the image goes beside the document's current file, and the
                // document stays unsaved.
                SaveExternalImage(targetFamilyDocument, targetFamilyDocument.PathName, loadedView);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Converts the id to the BuiltInCategory enum and asks whether it is a named member. Any
        /// value that has no member name returns false.
        /// </summary>
        public static bool IsValidBuiltInCategory(long categoryId)
        {
            return Enum.IsDefined(typeof(BuiltInCategory), Enum.ToObject(typeof(BuiltInCategory), categoryId));
        }


        /// <summary>
        /// Reads the integer value of the owner family's category id. IsValidBuiltInCategory and
        /// PIGCategoryInfo consume this value.
        /// </summary>
        private static long GetOwnerFamilyCategoryId(Document document)
        {
            return document.OwnerFamily.FamilyCategory.Id.Value;
        }

        /// <summary>
        /// Needs an open UI view for the target view and returns silently without one. 3D views are
        /// only zoomed to fit. Other views are zoomed to fit and then widened by ViewExpansion
        /// percent of the half-diagonal at each end. For example, corners (0,0,0) and (10,0,0) with
        /// ViewExpansion 20 give half length 5, added length 1 and the new rectangle (-1,0,0) to
        /// (11,0,0).
        /// </summary>
        private void ZoomView(Document targetFamilyDocument, View targetView)
        {
            if (targetView == null)
                return;

            if (categoryType == PIGCategoryType.ThreeD)
            {
                var uidoc = new UIDocument(targetFamilyDocument);
                uidoc.ActiveView = targetView;

                var ourUIView = targetView.GetCorrespondingUIView();
                if (ourUIView == null)
                    return;

                ourUIView.ZoomToFit();
            }
            else
            {
                var uidoc = new UIDocument(targetFamilyDocument);
                uidoc.ActiveView = targetView;
                var ourUIView = targetView.GetCorrespondingUIView();
                if (ourUIView == null)
                    return;

                ourUIView.ZoomToFit();

                var vu = ourUIView;
                vu.GetZoomCorners();
                var corners = vu.GetZoomCorners();
                var dif = corners[1].Subtract(corners[0]);

                double midleLength = dif.Multiply(0.5).GetLength();
                double addLength = midleLength * (PigSettings.PIGgeneralSettings.ViewExpansion / 100.0);
                XYZ dirNorm = dif.Normalize();

                XYZ newVal0 = corners[1].Add(dirNorm.Multiply(addLength));
                XYZ newVal1 = corners[0].Subtract(dirNorm.Multiply(addLength));

                vu.ZoomAndCenterRectangle(newVal1, newVal0);

            }
        }

        /// <summary>
        /// Locks a 3D view with its saved orientation when Lock3dView is on, and unlocks it
        /// otherwise. Both happen only if CanBeLocked allows it. Non-3D views are untouched and all
        /// errors are ignored.
        /// </summary>
        private void LockViewIf3D(View targetView)
        {
            try
            {
                if (PigSettings.PIGgeneralSettings.Lock3dView)
                {
                    var view3D = targetView as View3D;
                    if (view3D != null)
                    {
                        if (view3D.CanBeLocked())
                            view3D.SaveOrientationAndLock();
                    }
                }
                else
                {
                    var view3D = targetView as View3D;
                    if (view3D != null)
                    {
                        if (view3D.CanBeLocked())
                            view3D.Unlock();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps the size of each component of the current forward direction and only sets its
        /// signs by view type. A negative Z looks down for the Top types and a positive Z looks up
        /// for the Bottom types. For example, forward (0.577,-0.577,-0.577) with BottomLeftFront
        /// becomes (0.577,0.577,0.577). A zero component stays zero.
        /// </summary>
        private void OrientViewIf3D(View targetView, PIGViewSettings currentViewSettings)
        {
            if (targetView is View3D)
            {
                View3D view3D = targetView as View3D;
                ViewOrientation3D viewOrientation3D = view3D.GetOrientation();
                XYZ forwardDirection = viewOrientation3D.ForwardDirection;
                double a = Math.Abs(forwardDirection.X);
                double b = Math.Abs(forwardDirection.Y);
                double c = Math.Abs(forwardDirection.Z);
                XYZ newForwardDirection = null;
                switch (currentViewSettings.PigViewType)
                {
                    case PIGViewType.TopFrontRight:
                        {
                            newForwardDirection = new XYZ(-a, b, -c);
                            break;
                        }
                    case PIGViewType.TopRightBack:
                        {
                            newForwardDirection = new XYZ(-a, -b, -c);
                            break;
                        }
                    case PIGViewType.TopBackLeft:
                        {
                            newForwardDirection = new XYZ(a, -b, -c);
                            break;
                        }
                    case PIGViewType.TopLeftFront:
                        {
                            newForwardDirection = new XYZ(a, b, -c);
                            break;
                        }
                    case PIGViewType.BottomFrontRight:
                        {
                            newForwardDirection = new XYZ(-a, b, c);
                            break;
                        }
                    case PIGViewType.BottomRightBack:
                        {
                            newForwardDirection = new XYZ(-a, -b, c);
                            break;
                        }
                    case PIGViewType.BottomBackLeft:
                        {
                            newForwardDirection = new XYZ(a, -b, c);
                            break;
                        }
                    case PIGViewType.BottomLeftFront:
                        {
                            newForwardDirection = new XYZ(a, b, c);
                            break;
                        }
                }
                view3D.OrientTo(newForwardDirection);
                try
                {
                    // Failure to save the orientation is ignored. The view keeps the orientation
                    // it was just given.
                    view3D.SaveOrientation();
                }
                catch (Exception)
                {
                }

            }
        }


        /// <summary>
        /// Model and Internal families branch on the PIG category type. Rebar, TwoD and Annotation
        /// families return early and skip the shared setup below. Truss and the orientation-based
        /// views go through scale, crop, display style and the visibility rules. A non-model,
        /// non-annotation family of Unknown type throws. Otherwise it falls through with a null
        /// view, and Execute then throws.
        /// </summary>
        private View SetupView(Document targetFamilyDocument, PIGCategoryType pigCatType, PIGViewSettings currentPigViewSettings)
        {
            View targetView = null;

            var familyCategoryType = targetFamilyDocument.OwnerFamily.FamilyCategory.CategoryType;

            if (familyCategoryType == CategoryType.Model || familyCategoryType == CategoryType.Internal)
            {
                if (pigCatType == PIGCategoryType.Rebar)
                {
                    // Rebar families reuse an existing view that is valid for preview instead of
                    // creating one.
                    targetView = DefineRebar3DView(targetFamilyDocument);
                    return targetView;
                }
                else if (pigCatType == PIGCategoryType.Truss)
                {
                    // Mutates the chosen settings object, so the shared setup later applies
                    // shaded-with-edges instead of a realistic style.
                    AvoidRealistic(currentPigViewSettings);
                    targetView = DefinePlanView(targetFamilyDocument);
                }
                else if (pigCatType == PIGCategoryType.TwoD)
                {
                    targetView = DefinePlanView(targetFamilyDocument);

                    // Returns the given plan view, or the first view in the document if the plan
                    // view is null. All remaining 2D configuration is applied to that returned
                    // view.
                    var planView = HideAnnotationCategories(targetFamilyDocument, targetView);
                    if (planView != null)
                    {
                        try
                        {
                            TurnOnProjectVisibility(planView);

                            SetScale(planView, currentPigViewSettings);
                            HideFlipControls(planView);

                            if (planView.CanModifyDetailLevel())
                            {
                                planView.DetailLevel = currentPigViewSettings.DetailLevel;
                            }

                            if (planView.CanModifyDisplayStyle())
                            {
                                AvoidRealistic(currentPigViewSettings);
                                planView.DisplayStyle = currentPigViewSettings.DisplayStyle;
                            }
                        }
                        catch (Exception) { }
                    }

                    return planView;

                }
                else
                {
                    // All eight Top and Bottom types share one isometric view. Their direction is
                    // applied afterwards by OrientViewIf3D. Each elevation type looks for an
                    // existing elevation whose ViewDirection equals the given unit vector.
                    switch (currentPigViewSettings.PigViewType)
                    {
                        case PIGViewType.TopFrontRight:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.TopRightBack:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.TopBackLeft:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.TopLeftFront:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.FloorPlan:
                            {
                                targetView = DefinePlanView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.FrontElevation:
                            {
                                targetView = DefineElevationView(targetFamilyDocument, new XYZ(0, -1, 0));
                                break;
                            }
                        case PIGViewType.BackElevation:
                            {
                                targetView = DefineElevationView(targetFamilyDocument, new XYZ(0, 1, 0));
                                break;
                            }
                        case PIGViewType.RightElevation:
                            {
                                targetView = DefineElevationView(targetFamilyDocument, new XYZ(1, 0, 0));
                                break;
                            }
                        case PIGViewType.LeftElevation:
                            {
                                targetView = DefineElevationView(targetFamilyDocument, new XYZ(-1, 0, 0));
                                break;
                            }
                        case PIGViewType.BottomFrontRight:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.BottomRightBack:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.BottomBackLeft:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                        case PIGViewType.BottomLeftFront:
                            {
                                targetView = Define3dView(targetFamilyDocument);
                                break;
                            }
                    }
                }
            }
            else
            {
                if (targetFamilyDocument.OwnerFamily.FamilyCategory.CategoryType == CategoryType.Annotation)
                {
                    // Annotation families use the active view, or the first view when there is
                    // none, instead of creating a new one.
                    targetView = DefineSheetView(targetFamilyDocument);

                    TurnOnProjectVisibility(targetView);

                    SetScale(targetView, currentPigViewSettings);
                    HideFlipControls(targetView);

                    return targetView;
                }
                else
                {
                    if (pigCatType == PIGCategoryType.Unknown)
                        throw new Exception(Properties.Resources.CategoryNotSupported);
                }

            }

            // A view type that no case handled leaves the view null. The caller treats null as
            // failure.
            if (targetView == null)
                return null;

            SetScale(targetView, currentPigViewSettings);

            // The crop box is turned off so fitting during export covers the whole family rather
            // than a cropped region.
            targetView.CropBoxVisible = false;
            targetView.CropBoxActive = false;

            if (targetView.CanModifyDetailLevel())
            {
                targetView.DetailLevel = currentPigViewSettings.DetailLevel;
            }

            // The configured style is applied, but plain Realistic is upgraded to
            // RealisticWithEdges.
            if (targetView.CanModifyDisplayStyle())
            {
                targetView.DisplayStyle = currentPigViewSettings.DisplayStyle;
                if (currentPigViewSettings.DisplayStyle == DisplayStyle.Realistic)
                {
                    targetView.DisplayStyle = DisplayStyle.RealisticWithEdges;
                }
            }

            TurnOnProjectVisibility(targetView);

            // The first GraphicsStyle found in collector order is used as the silhouette edge
            // style. The whole display model step is skipped when the document has no
            // GraphicsStyle.
            var graphElement = new FilteredElementCollector(targetFamilyDocument).WherePasses(new ElementClassFilter(typeof(GraphicsStyle))).ToList().FirstOrDefault();
            if (graphElement != null)
            {
                var viewModel = targetView.GetViewDisplayModel();

                SmoothLines(viewModel);

                viewModel.EnableSilhouettes = false;

                viewModel.SilhouetteEdgesGStyleId = graphElement.Id;

                targetView.SetViewDisplayModel(viewModel);
            }



            // Views that disallow graphics overrides skip all element and category visibility
            // rules below and only receive orientation and lock.
            if (targetView.AreGraphicsOverridesAllowed())
            {
                EnableGradientBackground(targetView, currentPigViewSettings);
                HideFlipControls(targetView);
                HideOrUnhideImportedCategories(targetView);
                HideAnnotationCategories(targetFamilyDocument, targetView);

                // Each setting adds its category to exactly one of these lists. Both lists are
                // applied together after the element-level hides and unhides, and only for
                // categories the view allows to be hidden.
                IList<ElementId> toHideIds = new List<ElementId>();
                IList<ElementId> toUnhideIds = new List<ElementId>();

                IList<ElementId> ids = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Connector).WhereElementIsNotElementType().ToElementIds().ToList();
                // Connector instances are hidden element by element and their category is queued
                // for hiding. Elements still visible afterwards are also hidden temporarily.
                if (PigSettings.PIGgeneralSettings.HideConnectors)
                {
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_Connector));
                    if (ids.Count > 0)
                    {
                        targetView.HideElements(ids);
                        ForceHideWhenNotHidden(targetView, ids);
                    }
                }
                else
                {
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_Connector));
                    if (ids.Count > 0)
                    {
                        targetView.UnhideElements(ids);
                    }
                }

                if (PigSettings.PIGgeneralSettings.HideHostElements)
                {
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_Floors));
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_Roofs));
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_Walls));
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_BuildingPad));
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_Ceilings));

                    // Host categories are collected with one OR filter. The unhide branch's filter
                    // omits BuildingPad, although its category is still queued for unhiding.
                    LogicalOrFilter hostFilter = new LogicalOrFilter(new List<ElementFilter>() { new ElementCategoryFilter(BuiltInCategory.OST_Floors),
                            new ElementCategoryFilter(BuiltInCategory.OST_Roofs),
                            new ElementCategoryFilter(BuiltInCategory.OST_Walls),
                            new ElementCategoryFilter(BuiltInCategory.OST_BuildingPad),
                            new ElementCategoryFilter(BuiltInCategory.OST_Ceilings)});

                    ids = new FilteredElementCollector(targetFamilyDocument).WherePasses(hostFilter).ToElementIds().ToList();
                    if (ids.Count > 0)
                    {
                        targetView.HideElements(ids);
                        ForceHideWhenNotHidden(targetView, ids);
                    }

                    Parameter inPlaceParameter = targetFamilyDocument.OwnerFamily.get_Parameter(BuiltInParameter.FAMILY_IS_INPLACE);
                    // In-place families (parameter value 1) also get their first GenericForm
                    // hidden together with the host elements.
                    if (inPlaceParameter != null && inPlaceParameter.StorageType == StorageType.Integer && inPlaceParameter.AsInteger() == 1)
                    {
                        ElementId originalGenericFormId = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(GenericForm)).ToElementIds().ToList().FirstOrDefault();
                        if (originalGenericFormId != null)
                        {
                            targetView.HideElements(new List<ElementId>() { originalGenericFormId });
                            ForceHideWhenNotHidden(targetView, new List<ElementId>() { originalGenericFormId });
                        }
                    }
                }
                else
                {
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_Floors));
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_Roofs));
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_Walls));
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_BuildingPad));
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_Ceilings));

                    LogicalOrFilter hostFilter = new LogicalOrFilter(new List<ElementFilter>() { new ElementCategoryFilter(BuiltInCategory.OST_Floors),
                            new ElementCategoryFilter(BuiltInCategory.OST_Roofs),
                            new ElementCategoryFilter(BuiltInCategory.OST_Walls),
                            new ElementCategoryFilter(BuiltInCategory.OST_Ceilings)});

                    ids = new FilteredElementCollector(targetFamilyDocument).WherePasses(hostFilter).ToElementIds().ToList();
                    if (ids.Count > 0)
                    {
                        targetView.UnhideElements(ids);
                    }

                    Parameter inPlaceParameter = targetFamilyDocument.OwnerFamily.get_Parameter(BuiltInParameter.FAMILY_IS_INPLACE);
                    if (inPlaceParameter != null && inPlaceParameter.StorageType == StorageType.Integer && inPlaceParameter.AsInteger() == 1)
                    {
                        ElementId originalGenericFormId = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(GenericForm)).ToElementIds().ToList().FirstOrDefault();
                        if (originalGenericFormId != null)
                        {
                            targetView.UnhideElements(new List<ElementId>() { originalGenericFormId });
                        }
                    }
                }

                if (PigSettings.PIGgeneralSettings.HideVoidElemens)
                {
                    ElementClassFilter genericFormFilter = new ElementClassFilter(typeof(GenericForm));
                    // Void forms are the GenericForm elements whose IsSolid is false. Solid forms
                    // are never touched by this setting.
                    IList<GenericForm> voidGenericForms = new FilteredElementCollector(targetFamilyDocument)
                                                                        .WherePasses(genericFormFilter).Cast<GenericForm>()
                                                                        .Where(e => e.IsSolid == false).ToList();
                    if (voidGenericForms.Count > 0)
                    {
                        IList<ElementId> voidGenericFormsIds = new List<ElementId>();
                        foreach (var voidForm in voidGenericForms)
                        {
                            voidGenericFormsIds.Add(voidForm.Id);
                        }
                        targetView.HideElements(voidGenericFormsIds);
                        ForceHideWhenNotHidden(targetView, voidGenericFormsIds);
                    }
                }
                else
                {
                    ElementClassFilter genericFormFilter = new ElementClassFilter(typeof(GenericForm));
                    IList<GenericForm> voidGenericForms = new FilteredElementCollector(targetFamilyDocument)
                                                                        .WherePasses(genericFormFilter).Cast<GenericForm>()
                                                                        .Where(e => e.IsSolid == false).ToList();
                    if (voidGenericForms.Count > 0)
                    {
                        IList<ElementId> voidGenericFormsIds = new List<ElementId>();
                        foreach (var voidForm in voidGenericForms)
                        {
                            voidGenericFormsIds.Add(voidForm.Id);
                        }
                        targetView.UnhideElements(voidGenericFormsIds);
                    }
                }


                // Light source instances follow the same pattern: element hide plus category hide
                // when on, element unhide plus category unhide when off.
                if (PigSettings.PIGgeneralSettings.HideLightSources)
                {
                    toHideIds.Add(new ElementId(BuiltInCategory.OST_LightingFixtureSource));

                    ids = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_LightingFixtureSource).WhereElementIsNotElementType().ToElementIds().ToList();
                    if (ids.Count > 0)
                    {
                        targetView.HideElements(ids);
                        ForceHideWhenNotHidden(targetView, ids);
                    }
                }
                else
                {
                    toUnhideIds.Add(new ElementId(BuiltInCategory.OST_LightingFixtureSource));

                    ids = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_LightingFixtureSource).WhereElementIsNotElementType().ToElementIds().ToList();
                    if (ids.Count > 0)
                    {
                        targetView.UnhideElements(ids);
                    }
                }


                // Categories the view refuses to hide are skipped instead of throwing.
                foreach (var itemId in toHideIds)
                {
                    if (targetView.CanCategoryBeHidden(itemId))
                    {
                        targetView.SetCategoryHidden(itemId, true);
                    }
                }


                foreach (var itemId in toUnhideIds)
                {
                    if (targetView.CanCategoryBeHidden(itemId))
                    {
                        targetView.SetCategoryHidden(itemId, false);
                    }
                }
            }

            // Orientation and lock come last, after all visibility changes, so a locked 3D view
            // keeps the direction chosen by the view type.
            OrientViewIf3D(targetView, currentPigViewSettings);
            LockViewIf3D(targetView);
            return targetView;
        }


        /// <summary>
        /// Changes the passed settings in place from either realistic style to ShadingWithEdges.
        /// Because the object can belong to PigSettings, the change stays for later use of those
        /// settings.
        /// </summary>
        private static void AvoidRealistic(PIGViewSettings currentPigViewSettings)
        {
            if (currentPigViewSettings.DisplayStyle == DisplayStyle.Realistic || currentPigViewSettings.DisplayStyle == DisplayStyle.RealisticWithEdges)
            {
                currentPigViewSettings.DisplayStyle = DisplayStyle.ShadingWithEdges;
            }

        }

        /// <summary>
        /// A positive license permission maps the PIGScale enum to the view's 1:N scale, for
        /// example MetricFifty gives 50, meaning 1:50. An unmatched value leaves the scale
        /// unchanged. Without that permission the scale is always set to 24. Errors from setting
        /// the scale are ignored.
        /// </summary>
        private static void SetScale(View targetView, PIGViewSettings currentPigViewSettings)
        {
            if ((int)PIGExternalApp.LicensePermittion > 0)
            {
                try
                {
                    switch (currentPigViewSettings.PIGScale)
                    {
                        case PIGScale.One:
                            {
                                targetView.Scale = 1;
                                break;
                            }
                        case PIGScale.Two:
                            {
                                targetView.Scale = 2;
                                break;
                            }
                        case PIGScale.Four:
                            {
                                targetView.Scale = 4;
                                break;
                            }
                        case PIGScale.MetricFive:
                            {
                                targetView.Scale = 5;
                                break;
                            }
                        case PIGScale.Eight:
                            {
                                targetView.Scale = 8;
                                break;
                            }
                        case PIGScale.MetricTen:
                            {
                                targetView.Scale = 10;
                                break;
                            }
                        case PIGScale.Twelve:
                            {
                                targetView.Scale = 12;
                                break;
                            }
                        case PIGScale.Sixteen:
                            {
                                targetView.Scale = 16;
                                break;
                            }
                        case PIGScale.MetricTwenty:
                            {
                                targetView.Scale = 20;
                                break;
                            }
                        case PIGScale.Twentyfour:
                            {
                                targetView.Scale = 24;
                                break;
                            }
                        case PIGScale.MetricTwentyFive:
                            {
                                targetView.Scale = 25;
                                break;
                            }
                        case PIGScale.Thirtytwo:
                            {
                                targetView.Scale = 32;
                                break;
                            }
                        case PIGScale.FortyEight:
                            {
                                targetView.Scale = 48;
                                break;
                            }
                        case PIGScale.MetricFifty:
                            {
                                targetView.Scale = 50;
                                break;
                            }
                        case PIGScale.SixtyFour:
                            {
                                targetView.Scale = 64;
                                break;
                            }
                        case PIGScale.NinetySix:
                            {
                                targetView.Scale = 96;
                                break;
                            }
                        case PIGScale.MetricOneHundred:
                            {
                                targetView.Scale = 100;
                                break;
                            }
                        case PIGScale.OneHundredTwenty:
                            {
                                targetView.Scale = 120;
                                break;
                            }
                        case PIGScale.MetricTwoHundred:
                            {
                                targetView.Scale = 200;
                                break;
                            }
                        case PIGScale.OneHundredTwentyEight:
                            {
                                targetView.Scale = 128;
                                break;
                            }
                        case PIGScale.OneHundredNinetyTwo:
                            {
                                targetView.Scale = 192;
                                break;
                            }
                        case PIGScale.TwoHundredForty:
                            {
                                targetView.Scale = 240;
                                break;
                            }
                        case PIGScale.TwoHundredFiftySix:
                            {
                                targetView.Scale = 256;
                                break;
                            }
                        case PIGScale.ThreeHundredSixty:
                            {
                                targetView.Scale = 360;
                                break;
                            }
                        case PIGScale.ThreeHundredEightyFour:
                            {
                                targetView.Scale = 384;
                                break;
                            }
                        case PIGScale.FourHundredEighty:
                            {
                                targetView.Scale = 480;
                                break;
                            }
                        case PIGScale.MetricFiveHundred:
                            {
                                targetView.Scale = 500;
                                break;
                            }
                        case PIGScale.SixHundred:
                            {
                                targetView.Scale = 600;
                                break;
                            }
                        case PIGScale.SevenHundredTwenty:
                            {
                                targetView.Scale = 720;
                                break;
                            }
                        case PIGScale.SevenHundredSixtyEight:
                            {
                                targetView.Scale = 768;
                                break;
                            }
                        case PIGScale.NineHundredSixty:
                            {
                                targetView.Scale = 960;
                                break;
                            }
                        case PIGScale.MetricOneThousand:
                            {
                                targetView.Scale = 1000;
                                break;
                            }
                        case PIGScale.TwelveHundred:
                            {
                                targetView.Scale = 1200;
                                break;
                            }
                        case PIGScale.NineteenHundredTwenty:
                            {
                                targetView.Scale = 1920;
                                break;
                            }
                        case PIGScale.MetricTwentyHundred:
                            {
                                targetView.Scale = 2000;
                                break;
                            }
                        case PIGScale.TwentyFourHundred:
                            {
                                targetView.Scale = 2400;
                                break;
                            }
                        case PIGScale.ThirtySixHundred:
                            {
                                targetView.Scale = 3600;
                                break;
                            }
                        case PIGScale.FortyEightHundred:
                            {
                                targetView.Scale = 4800;
                                break;
                            }
                        case PIGScale.MetricFifyHundred:
                            {
                                targetView.Scale = 5000;
                                break;
                            }
                    }
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    targetView.Scale = 24;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Falls back to the first view found when there is no active view, and returns null if the
        /// document has none. The returned view gets the annotation hiding and project visibility
        /// rules.
        /// </summary>
        private View DefineSheetView(Document targetFamilyDocument)
        {
            View targetView = targetFamilyDocument.ActiveView;

            if (targetView == null)
            {
                Element viewElement = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(View)).FirstOrDefault();
                if (viewElement != null)
                    targetView = viewElement as View;
            }

            if (targetView == null)
                return null;

            HideAnnotationCategories(targetFamilyDocument, targetView);
            TurnOnProjectVisibility(targetView);

            return targetView;
        }

        /// <summary>
        /// Reuses any view already named CustomViewName. Otherwise it duplicates the first ViewPlan
        /// and gives the copy that name, or falls back to the first view. If duplication succeeds
        /// but renaming throws, the copy is kept under its default name.
        /// </summary>
        private View DefinePlanView(Document targetFamilyDocument)
        {
            View targetView = null;
            Element pigElement = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View))
                .Where(v => v.Name == PigSettings.PIGgeneralSettings.CustomViewName).FirstOrDefault();

            if (pigElement != null)
                return pigElement as View;

            View tempPlanView = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(ViewPlan)).Cast<View>().FirstOrDefault();
            if (tempPlanView != null)
            {
                try
                {
                    ElementId duplicateViewId = tempPlanView.Duplicate(ViewDuplicateOption.Duplicate);
                    targetView = targetFamilyDocument.GetElement(duplicateViewId) as View;
                    targetView.Name = PigSettings.PIGgeneralSettings.CustomViewName;
                }
                catch (Exception)
                {
                }
            }

            if (targetView == null)
            {
                targetView = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View)).ToList().FirstOrDefault() as View;
            }

            return targetView;
        }

        /// <summary>
        /// Throws when no elevation faces the requested direction. If duplicating fails, the
        /// original elevation is returned and configured directly.
        /// </summary>
        private View DefineElevationView(Document targetFamilyDocument, XYZ viewDirection)
        {
            View targetView = null;

            View tempElevationView = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View)).Cast<View>()
                .Where(v => v.ViewType == ViewType.Elevation && v.ViewDirection.IsAlmostEqualTo(viewDirection)).ToList().FirstOrDefault();

            if (tempElevationView == null)
            {
                throw new Exception(Properties.Resources.ElevationInvalid);
            }
            try
            {
                ElementId duplicateViewId = tempElevationView.Duplicate(ViewDuplicateOption.Duplicate);
                targetView = targetFamilyDocument.GetElement(duplicateViewId) as View;
                targetView.Name = PigSettings.PIGgeneralSettings.CustomViewName;
            }
            catch (Exception)
            {
            }

            if (targetView == null)
                targetView = tempElevationView;

            return targetView;
        }

        /// <summary>
        /// Reuses a 3D view named CustomViewName. Otherwise it creates an isometric view from the
        /// first three-dimensional ViewFamilyType, so the document must contain one.
        /// </summary>
        private View Define3dView(Document targetFamilyDocument)
        {
            View targetView = null;

            ViewFamilyType threeDviewFamilyType = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(ViewFamilyType)).Where(e => e is ViewFamilyType).Cast<ViewFamilyType>()
                .Where(vf => vf.ViewFamily == ViewFamily.ThreeDimensional).FirstOrDefault();

            Element tempView = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View3D))
                .Where(v => v.Name == PigSettings.PIGgeneralSettings.CustomViewName).ToList().FirstOrDefault();

            if (tempView == null)
            {
                targetView = View3D.CreateIsometric(targetFamilyDocument, threeDviewFamilyType.Id);
                targetView.Name = PigSettings.PIGgeneralSettings.CustomViewName;
            }
            else
            {
                targetView = tempView as View;
            }

            return targetView;

        }

        /// <summary>
        /// Returns the first non-template view that Revit accepts as a preview, after hiding its
        /// annotation and imported categories. A 3D view is oriented with the global 3D settings.
        /// Null is returned when no view qualifies.
        /// </summary>
        private View DefineRebar3DView(Document targetFamilyDocument)
        {
            IList<View> views = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(View)).Cast<View>().Where(v => v.IsTemplate == false).ToList();
            if (views.Count > 0)
            {
                foreach (View tempView in views)
                {
                    if (tempView != null && targetFamilyDocument.GetDocumentPreviewSettings().IsViewIdValidForPreview(tempView.Id))
                    {
                        tempView.AreAnnotationCategoriesHidden = true;
                        HideOrUnhideImportedCategories(tempView);
                        if (tempView.ViewType == ViewType.ThreeD)
                        {
                            OrientViewIf3D(tempView, PigSettings.PIG3DViewSettings);
                            LockViewIf3D(tempView);
                        }

                        return tempView;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A view counts as a preview view when the add-in's storage has marked it or when its name
        /// equals CustomViewName.
        /// </summary>
        private IList<View> GetPIGViews(Document targetFamilyDocument)
        {
            IList<View> allViews = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View)).Cast<View>().ToList();
            IList<View> customizedViews = new List<View>();

            using (var storage = new PIGStorage())
            {
                foreach (View view in allViews)
                {
                    if (view != null)
                    {
                        if (storage.GetPIGView(view) || view.Name == PigSettings.PIGgeneralSettings.CustomViewName)
                        {
                            customizedViews.Add(view);
                        }
                    }
                }
            }

            return customizedViews;
        }

        /// <summary>
        /// For each preview view that is active or cannot be deleted, makes the first other view
        /// that is neither active nor that preview view the active one. It returns the preview view
        /// on the first successful switch. Switching requires the document to be open in the UI,
        /// and failures move on to the next candidate view.
        /// </summary>
        private View ChangeActiveViewIfNecessary(Document targetFamilyDocument)
        {
            IList<View> allViews = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(View)).Cast<View>().ToList();
            IList<ElementId> customizedViews = new List<ElementId>();

            using (var storage = new PIGStorage())
            {
                foreach (View view in allViews)
                {
                    if (view != null)
                    {
                        if (storage.GetPIGView(view) || view.Name == PigSettings.PIGgeneralSettings.CustomViewName)
                        {
                            customizedViews.Add(view.Id);
                        }
                    }
                }
            }

            if (customizedViews.Count > 0 && targetFamilyDocument.ActiveView != null)
            {
                foreach (ElementId customizedViewId in customizedViews)
                {
                    if (customizedViewId == targetFamilyDocument.ActiveView.Id || !DocumentValidation.CanDeleteElement(targetFamilyDocument, customizedViewId))
                    {
                        foreach (View view in allViews)
                        {
                            if (view.Id != targetFamilyDocument.ActiveView.Id && (customizedViewId != view.Id))
                            {
                                try
                                {
                                    UIDocument uiDoc = new UIDocument(targetFamilyDocument);
                                    uiDoc.ActiveView = view;
                                    return targetFamilyDocument.GetElement(customizedViewId) as View;
                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                }
            }

            return null;
        }


        /// <summary>
        /// With a null view, the first view in the document is used. Dimensions, reference planes,
        /// reference lines and reference points follow their settings, and levels are always
        /// hidden. Batch runs and 3D families set category visibility permanently. Other runs only
        /// hide the elements of the hide list temporarily, so the unhide list is not applied in
        /// that path. Any error still returns the view.
        /// </summary>
        private View HideAnnotationCategories(Document targetFamilyDocument, View targetView)
        {
            try
            {
                if (targetView == null)
                {
                    Element viewElement = new FilteredElementCollector(targetFamilyDocument).OfClass(typeof(View)).FirstOrDefault();
                    if (viewElement != null)
                        targetView = viewElement as View;
                }

                if (targetView == null)
                    return null;

                IList<Category> categoriesToHide = new List<Category>();
                IList<Category> categoriesToUnhide = new List<Category>();

                if (PigSettings.PIGgeneralSettings.HideDimensions)
                    categoriesToHide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_Dimensions)));
                else
                    categoriesToUnhide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_Dimensions)));




                if (PigSettings.PIGgeneralSettings.HideRefPlanes)
                    categoriesToHide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_CLines)));
                else
                    categoriesToUnhide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_CLines)));


                if (PigSettings.PIGgeneralSettings.HideRefLines)
                    categoriesToHide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_RefLines)));
                else
                    categoriesToUnhide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_RefLines)));

                if (PigSettings.PIGgeneralSettings.HideRefPoints)
                    categoriesToHide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_Constraints)));
                else
                    categoriesToUnhide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_Constraints)));

                categoriesToHide.Add(Category.GetCategory(targetFamilyDocument, new ElementId(BuiltInCategory.OST_Levels)));

                HideOrUnhideImportedCategories(targetView);

                if (batchContext || categoryType == PIGCategoryType.ThreeD)
                {
                    try
                    {
                        SetHiddenCategories(targetView, categoriesToHide, true);
                        SetHiddenCategories(targetView, categoriesToUnhide, false);
                    }
                    catch (Exception) { }

                }
                else
                {
                    SetTempHiddenCategories(targetView, categoriesToHide);
                }

                targetView.CropBoxVisible = false;
                targetView.CropBoxActive = false;

                return targetView;
            }
            catch
            {

            }


            return targetView;
        }

        /// <summary>
        /// Clears the UI selection, then sets each category's hidden state where the view allows
        /// it. A category still invisible afterwards is also hidden temporarily.
        /// </summary>
        private static void SetHiddenCategories(View targetView, IList<Category> categories, bool hide)
        {
            var uidoc = new UIDocument(targetView.Document);
            uidoc.Selection.SetElementIds(new List<ElementId>());

            foreach (Category cat in categories)
            {
                if (targetView.CanCategoryBeHidden(cat.Id))
                {
                    targetView.SetCategoryHidden(cat.Id, hide);
                    if (!cat.get_Visible(targetView))
                    {
                        targetView.HideCategoryTemporary(cat.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every non-type element of the listed categories with one OR filter and hides
        /// them temporarily. An empty category list hides nothing.
        /// </summary>
        private static void SetTempHiddenCategories(View targetView, IList<Category> categoriesToHide)
        {
            IList<ElementFilter> categoryFilters = new List<ElementFilter>();
            foreach (Category cat in categoriesToHide)
            {
                categoryFilters.Add(new ElementCategoryFilter(cat.Id));
            }

            if (categoryFilters.Count > 0)
            {
                LogicalOrFilter categoryFilter = new LogicalOrFilter(categoryFilters);
                IList<ElementId> ids = new FilteredElementCollector(targetView.Document).WherePasses(categoryFilter).WhereElementIsNotElementType().ToElementIds().ToList();
                if (ids.Count > 0)
                {
                    targetView.HideElementsTemporary(ids);
                }
            }
        }
        /// <summary>
        /// Copies the type catalog, the .txt file beside the family with the same base name. For
        /// example, "C:\A\Door.rfa" copies "C:\A\Door.txt" to "D:\Lib\Door.txt". Empty paths,
        /// identical paths or a missing catalog do nothing, and copy errors are ignored.
        /// </summary>
        public void SaveCatalogTextFile(string sourceFamilyFileName, string destinationFamilyFileName)
        {
            if (string.IsNullOrEmpty(sourceFamilyFileName) || string.IsNullOrEmpty(destinationFamilyFileName) || sourceFamilyFileName.Equals(destinationFamilyFileName, StringComparison.CurrentCultureIgnoreCase))
                return;

            try
            {
                string catalogFileExtension = ".txt";

                var sourceCatalogFile = Path.Combine(Path.GetDirectoryName(sourceFamilyFileName), Path.GetFileNameWithoutExtension(sourceFamilyFileName)) + catalogFileExtension;
                var destinationCatalogFile = Path.Combine(Path.GetDirectoryName(destinationFamilyFileName), Path.GetFileNameWithoutExtension(destinationFamilyFileName)) + catalogFileExtension;
                if (File.Exists(sourceCatalogFile))
                {
                    File.Copy(sourceCatalogFile, destinationCatalogFile, true);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Runs only with a positive license permission and ExportImages on. The export's file name
        /// is predicted as the family name plus the suffix from ImageExportOptions.GetFileName.
        /// When that file exists it is renamed to "&lt;family&gt;.png", and any earlier file with
        /// that name is deleted first. All errors are ignored.
        /// </summary>
        public void SaveExternalImage(Document targetFamilyDocument, string newFamilyFile, View targetView)
        {
            if (targetView == null)
                return;

            try
            {
                if ((int)PIGExternalApp.LicensePermittion <= 0 || !PigSettings.PIGgeneralSettings.ExportImages )
                    return;

                string directory = Path.GetDirectoryName(newFamilyFile);
                string familyName = Path.GetFileNameWithoutExtension(targetFamilyDocument.PathName);
                string originalImageFile = directory + "\\" + familyName + ImageExportOptions.GetFileName(targetFamilyDocument, targetView.Id) + ".png";

                ImageExportOptions.FilePath = newFamilyFile;
                ImageExportOptions.SetViewsAndSheets(new List<ElementId>() { targetView.Id });
                targetFamilyDocument.ExportImage(ImageExportOptions);

                if (File.Exists(originalImageFile))
                {
                    string newFileName = familyName + ".png";
                    string newFile = directory + "\\" + newFileName;
                    if (File.Exists(newFile))
                        File.Delete(newFile);

                    // The VB FileSystem rename takes only the new name, not a full path. The file
                    // therefore stays in the same folder.
                    FileSystem.RenameFile(originalImageFile, newFileName);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A gradient background is applied only when Background3D selects Gradient, the view is 3D
        /// or a section, and the license permission is positive. The three stored color values
        /// become sky, horizon and ground.
        /// </summary>
        private void EnableGradientBackground(View targetView, PIGViewSettings currentPigViewSettings)
        {
            try
            {
                if (currentPigViewSettings.Background3D == (int)PIG3DBackground.Gradient)
                {
                    if (targetView is View3D || targetView is ViewSection)
                    {
                        if ((int)PIGExternalApp.LicensePermittion > 0)
                        {
                            Autodesk.Revit.DB.Color skyColor = ColorUtils.GetRevitColor(currentPigViewSettings.SkyColorValue);
                            Autodesk.Revit.DB.Color horizonColor = ColorUtils.GetRevitColor(currentPigViewSettings.HorizonColorValue);
                            Autodesk.Revit.DB.Color groundColor = ColorUtils.GetRevitColor(currentPigViewSettings.GroundColorValue);
                            ViewDisplayBackground viewDisplayBackground = ViewDisplayBackground.CreateGradient(skyColor, horizonColor, groundColor);

                            targetView.SetBackground(viewDisplayBackground);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// With a positive license permission, preview family visibility follows ProjectVisibily
        /// and is turned on or off where the mode exists and the state is valid. Without that
        /// permission it can only be turned on, and only if an earlier preview view had it on, as
        /// captured in PreviewForSimpleLicenseMode.
        /// </summary>
        private void TurnOnProjectVisibility(View targetView)
        {
            try
            {
                if ((int)PIGExternalApp.LicensePermittion > 0)
                {
                    if (PigSettings.PIGgeneralSettings.ProjectVisibily)
                    {
                        if (targetView.TemporaryViewModes.IsModeAvailable(TemporaryViewMode.PreviewFamilyVisibility))
                        {
                            if (targetView.TemporaryViewModes.IsValidState(PreviewFamilyVisibilityMode.On))
                            {
                                targetView.TemporaryViewModes.PreviewFamilyVisibility = PreviewFamilyVisibilityMode.On;
                            }
                        }
                    }
                    else
                    {
                        if (targetView.TemporaryViewModes.IsModeAvailable(TemporaryViewMode.PreviewFamilyVisibility))
                        {
                            if (targetView.TemporaryViewModes.IsValidState(PreviewFamilyVisibilityMode.Off))
                            {
                                targetView.TemporaryViewModes.PreviewFamilyVisibility = PreviewFamilyVisibilityMode.Off;
                            }
                        }

                    }
                }
                else
                {
                    if (targetView.TemporaryViewModes.IsValidState(PreviewFamilyVisibilityMode.On))
                    {
                        if (PIGExternalApp.PreviewForSimpleLicenseMode == PreviewFamilyVisibilityMode.On)
                        {
                            targetView.TemporaryViewModes.PreviewFamilyVisibility = PreviewFamilyVisibilityMode.On;
                        }
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Edge smoothing follows the SmoothEdges setting only when the license permission is
        /// positive. Otherwise the display model keeps its current value.
        /// </summary>
        private void SmoothLines(ViewDisplayModel viewModel)
        {
            try
            {
                if ((int)PIGExternalApp.LicensePermittion > 0)
                {
                    if (PigSettings.PIGgeneralSettings.SmoothEdges)
                    {
                        viewModel.SmoothEdges = true;
                    }
                    else
                    {
                        viewModel.SmoothEdges = false;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// SubCategoriesToHide is a comma-separated list matched by trimmed, lowercase substring
        /// against every subcategory of every category. For example, "hidden, center" hides "Hidden
        /// Lines" and "Centerline". Blank entries are skipped and a null setting hides nothing.
        /// </summary>
        private void HideSubCategories(View targetView)
        {
            if (targetView == null)
                return;

            Categories categories = targetView.Document.Settings.Categories;

            string[] subCatsToHide = PigSettings.PIGgeneralSettings.SubCategoriesToHide?.Split(',') ?? new string[0];
            foreach (string subCatToHide in subCatsToHide)
            {
                string subCatNameToHide = subCatToHide?.Trim().ToLower();
                if (!string.IsNullOrWhiteSpace(subCatNameToHide))
                {
                    foreach (Category category in categories)
                    {
                        foreach (Category subCategory in category.SubCategories)
                        {
                            if (subCategory != null && subCategory.Name.Trim().ToLower().Contains(subCatNameToHide))
                            {
                                if (targetView.CanCategoryBeHidden(subCategory.Id))
                                    targetView.SetCategoryHidden(subCategory.Id, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text notes are hidden temporarily for non-3D families and permanently for 3D ones. Any
        /// that remain visible are then hidden temporarily.
        /// </summary>
        private void HideTextNotes(Document targetFamilyDocument, View targetView)
        {
            if (PigSettings.PIGgeneralSettings.HideTextNotes)
            {
                ICollection<ElementId> ids = new FilteredElementCollector(targetFamilyDocument).OfCategory(BuiltInCategory.OST_TextNotes).WhereElementIsNotElementType().ToElementIds();
                try
                {
                    if (PIGCategoryInfo.GetPIGCategoryType(GetOwnerFamilyCategoryId(targetView.Document)) != PIGCategoryType.ThreeD)
                        targetView.HideElementsTemporary(ids);
                    else
                        targetView.HideElements(ids);


                    ForceHideWhenNotHidden(targetView, ids);

                }
                catch 
                {

                }
            }

        }

        /// <summary>
        /// Selects line elements whose line style's category is Invisible Lines and hides them,
        /// temporarily or permanently by family type like the other Hide helpers.
        /// </summary>
        private void HideInvisibleLines(View targetView)
        {
            try
            {
                if (PigSettings.PIGgeneralSettings.HideInvisibleLines)
                {
                    ICollection<ElementId> ids = new FilteredElementCollector(targetView.Document).OfCategory(BuiltInCategory.OST_Lines).OfClass(typeof(CurveElement)).WhereElementIsNotElementType().ToElements()
                        .Cast<CurveElement>().Where(c => c.LineStyle is GraphicsStyle).Where(c => (c.LineStyle as GraphicsStyle).GraphicsStyleCategory.Id.Value == (long)BuiltInCategory.OST_InvisibleLines)
                        .Select(e => e.Id).ToList();

                    if (PIGCategoryInfo.GetPIGCategoryType(targetView.Document.OwnerFamily.FamilyCategory.Id.Value) != PIGCategoryType.ThreeD)
                        targetView.HideElementsTemporary(ids);
                    else
                        targetView.HideElements(ids);

                    ForceHideWhenNotHidden(targetView, ids?.ToList());
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Flip controls are the Control elements. They are hidden only when HideFlipControls is on
        /// and at least one exists.
        /// </summary>
        private void HideFlipControls(View targetView)
        {
            try
            {
                if (PigSettings.PIGgeneralSettings.HideFlipControls)
                {
                    ICollection<ElementId> ids = new FilteredElementCollector(targetView.Document).OfClass(typeof(Control)).WhereElementIsNotElementType().ToElementIds();
                    if (ids.Count > 0)
                    {
                        if (PIGCategoryInfo.GetPIGCategoryType(GetOwnerFamilyCategoryId(targetView.Document)) != PIGCategoryType.ThreeD)
                            targetView.HideElementsTemporary(ids);
                        else
                            targetView.HideElements(ids);

                        ForceHideWhenNotHidden(targetView, ids);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Expanded calculation points are hidden only when HideCalculationPoint is on, temporarily
        /// for non-3D families and permanently for 3D ones. Errors are ignored.
        /// </summary>
        private void HideCalculationPoint(View targetView)
        {
            if (targetView == null)
                return;

            if (PigSettings.PIGgeneralSettings.HideCalculationPoint)
            {
                try
                {
                    if (targetView == null)
                        return;


                    ICollection<ElementId> ids = new FilteredElementCollector(targetView.Document).OfCategory(BuiltInCategory.OST_ExpandedCalculationPoints).WhereElementIsNotElementType().ToElementIds();
                    if (ids.Count > 0)
                    {
                        if (PigSettings.PIGgeneralSettings.HideCalculationPoint)
                        {
                            if (PIGCategoryInfo.GetPIGCategoryType(GetOwnerFamilyCategoryId(targetView.Document)) != PIGCategoryType.ThreeD)
                                targetView.HideElementsTemporary(ids);
                            else
                                targetView.HideElements(ids);

                            ForceHideWhenNotHidden(targetView, ids);
                        }
                        else
                        {
                            targetView.UnhideElements(ids);
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Acts only when HideImportedElements is on and the view allows graphics overrides. It
        /// then sets the view's import categories hidden and hides the import object style
        /// elements.
        /// </summary>
        private void HideOrUnhideImportedCategories(View targetView)
        {
            if (targetView == null)
                return;

            if (PigSettings.PIGgeneralSettings.HideImportedElements)
            {
                try
                {
                    if (targetView.AreGraphicsOverridesAllowed())
                    {

                        IList<ElementId> ids = new FilteredElementCollector(targetView.Document).OfCategory(BuiltInCategory.OST_ImportObjectStyles).WhereElementIsNotElementType().ToElementIds().ToList();
                        if (PigSettings.PIGgeneralSettings.HideImportedElements)
                        {
                            targetView.AreImportCategoriesHidden = true;
                            if (ids.Count > 0)
                            {
                                targetView.HideElements(ids);
                            }

                            ForceHideWhenNotHidden(targetView, ids);
                        }
                        else
                        {
                            targetView.AreImportCategoriesHidden = false;
                            if (ids.Count > 0)
                            {
                                targetView.UnhideElements(ids);
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// For each id, temporarily hides the element when it is still visible after an earlier
        /// hide. A null or empty collection does nothing.
        /// </summary>
        private void ForceHideWhenNotHidden(View targetView, ICollection<ElementId> ids)
        {
            if (ids != null && ids.Count() > 0)
            {
                foreach (var id in ids)
                {
                    if (!targetView.Document.GetElement(id).IsHidden(targetView))
                        targetView.HideElementTemporary(id);
                }
            }
        }

        /// <summary>
        /// Releases the Revit export options object. After this call the manager can no longer
        /// export images.
        /// </summary>
        public void Dispose()
        {
            ImageExportOptions.Dispose();
        }
    }

}
