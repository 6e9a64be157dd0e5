/*
 * Stores per-family and per-view data for PIG in Revit. PIGStorage wraps an extensible-storage
 * schema with one boolean field that marks a view as a PIG view. It finds the schema by a fixed
 * GUID or builds it, then writes and reads that flag on elements. PIGStorageManager opens or
 * receives family documents and shows the settings-override dialog. Depending on the user's
 * choice, it removes or saves stored settings inside transactions, and it can run the preview
 * manager. It returns pre-processed file info and closes documents that weren't already open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PIG.Controls;
using PIG.FamilyStorage;
using PIG.Settings;
using PIG.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PIG.Managers
{

    /// <summary>
    /// Owns Revit storage objects, so it should be disposed after use.
    /// </summary>
    internal class PIGStorage : IDisposable
    {

        /// <summary>
        /// Name given to the schema when it has to be built.
        /// </summary>
        private string pigStorageSchemaName = "PIG";
        /// <summary>
        /// Key used to find the schema; entities written under one GUID are not found by a schema
        /// with another.
        /// </summary>
        private Guid pigStorageGUID = new Guid("6D1D64A0-A7ED-4775-B8BC-4C844576946B");

        private Schema pigIDSchema;
        private Entity pigEntity;
        private Field pigFieldView;

        public PIGStorage()
        {
            // Lists the schemas loaded in the session, so the schema is built only when none with
            // this GUID exists yet.
            var schemas = Schema.ListSchemas();

            pigIDSchema = schemas.FirstOrDefault(s => s.GUID == pigStorageGUID);

            if (pigIDSchema is null)
            {
                pigIDSchema = CreatePIGSchema();
            }

            // A single entity is created up front and reused for every SetPIGView call.
            pigEntity = new Entity(pigIDSchema);
            // Looked up by the same name CreatePIGSchema adds, and null when the schema has no
            // such field.
            pigFieldView = pigIDSchema.GetField("isPIGFieldView");
        }

        /// <summary>
        /// SetEntity modifies the element, so the caller must have a transaction open. Each call
        /// overwrites the cached entity's value before attaching it.
        /// </summary>
        internal void SetPIGView(Element targetView, bool targetValue)
        {
            if (!(pigEntity is null))
            {
                if (pigFieldView is null)
                {
                    pigIDSchema = CreatePIGSchema();
                }

                pigEntity.Set(pigFieldView, targetValue);
                targetView.SetEntity(pigEntity);
            }
        }

        /// <summary>
        /// Returns false when the schema, entity or field is missing, or when the view carries no
        /// valid entity.
        /// </summary>
        internal bool GetPIGView(Element targetView)
        {

            if (!(pigIDSchema is null || pigEntity is null || pigFieldView is null))
            {
                // The view's entity is read apart from the cached one, which a view without an
                // entity would leave invalid for later calls to SetPIGView.
                Entity viewEntity = targetView.GetEntity(pigIDSchema);

                if (!(viewEntity is null || !viewEntity.IsValid()))
                {
                    // The value is read by field name rather than through the cached Field object.
                    return viewEntity.Get<bool>("isPIGFieldView");
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a schema with the fixed GUID, the name and one boolean field called
        /// "isPIGFieldView". A null result from Finish is turned into an exception.
        /// </summary>
        private Schema CreatePIGSchema()
        {
            SchemaBuilder sb = new SchemaBuilder(pigStorageGUID);

            sb.SetSchemaName(pigStorageSchemaName);
            sb.AddSimpleField("isPIGFieldView", typeof(bool));

            Schema schema = sb.Finish();

            if (schema is null)
            {
                throw new Exception("Schema can't be created!");
            }

            return schema;

        }

        /// <summary>
        /// Releases each Revit object that was created, skipping any that are null.
        /// </summary>
        public void Dispose()
        {
            if (!(pigIDSchema is null))
            {
                pigIDSchema.Dispose();
            }
            if (!(pigEntity is null))
            {
                pigEntity.Dispose();
            }
            if (!(pigFieldView is null))
            {
                pigFieldView.Dispose();
            }
        }
    }

    public class PIGStorageManager
    {

        /// <summary>
        /// process family from fileName
        /// </summary>
        /// <param name="filePath">Path of the family, we need it to know which type of family we have</param>
        /// <param name="closeDocAfter">Once finished should close it?</param>
        public FamilyFilePreProcessedInfo FamilyStorageSettings(string filePath, bool closeDocAfter = true, string[] openedFamilyDocuments = null)
        {
            // Opens the family through the external application, checks whether it was already
            // open, and delegates with saveDocument set to true. Only this overload saves through
            // the preview manager.
            Document doc = PIGExternalApp.Application?.OpenDocumentFile(filePath);
            var isDocumentOpen = (openedFamilyDocuments?.Contains(doc.PathName) ?? false);
            return FamilyStorageSettings(doc, closeDocAfter, isDocumentOpen, true);
        }

        /// <summary>
        /// process family document
        /// </summary>
        /// <param name="doc">Family document, we need it to know which type of family we have</param>
        /// <param name="closeDocAfter">Once finished should close it?</param>
        public FamilyFilePreProcessedInfo FamilyStorageSettings(Document doc, bool closeDocAfter = true, bool isDocumentOpen = false, bool saveDocument = false)
        {
            try
            {
                if (doc is not null)
                {
                    using PIGFamilySettingsStorage storage = new PIGFamilySettingsStorage();

                    // Local settings are the fallback. Settings stored in the family replace them,
                    // errors while loading are ignored, and a null result falls back to local
                    // settings again.
                    PIGSettings settings = XMLLoadManager.LoadLocalSettings();

                    try
                    {
                        settings = storage.Load(doc);
                    }
                    catch (Exception) { }

                    // The family category decides whether the family is 2D or 3D and which dialog
                    // layout appears.
                    var categoryId = doc.OwnerFamily.FamilyCategory.Id.Value;
                    var pigType = PIGCategoryInfo.GetPIGCategoryType(categoryId);
                    FamilySettingsOverrideView view = new FamilySettingsOverrideView(pigType);

                    if (settings is null)
                        settings = XMLLoadManager.LoadLocalSettings();

                    // For a 3D family without its own override, the first 3D override entry
                    // matching the category becomes the default view settings.
                    if (pigType == PIGCategoryType.ThreeD)
                    {
                        if (settings?.IsOverride != true)
                        {
                            var pig3DSetting = settings.PIG3DoverrideSettingsList.FirstOrDefault(c => c.ContainsCategory(categoryId, out _));
                            if (pig3DSetting != null)
                            {
                                settings.SetDefaultViewSettings(pigType, pig3DSetting);
                            }
                        }
                    }

                    view.Settings = settings;

                    // When the dialog isn't accepted, nothing is written and the method returns
                    // null.
                    if (view.ShowDialog() == true)
                    {
                        // Removing overrides resets the stored data and marks the settings as not
                        // overridden. Saving writes the settings into the family. Each runs in its
                        // own transaction, and with neither choice the document is left untouched.
                        if (view.RemoveOverrides)
                        {
                            using (Transaction transaction = new Transaction(doc, "Remove PIG Settings"))
                            {
                                transaction.Start();
                                using (PIGFamilySettingsStorage storage1 = new PIGFamilySettingsStorage())
                                {
                                    storage1.Reset(doc);
                                }
                                transaction.Commit();
                            }
                            settings.IsOverride = false;
                        }
                        else if (view.SaveToFile)
                        {
                            using (Transaction transaction = new Transaction(doc, "Override PIG Settings"))
                            {
                                transaction.Start();
                                using (PIGFamilySettingsStorage storage2 = new PIGFamilySettingsStorage())
                                {
                                    storage2.Save(doc, settings);
                                }
                                transaction.Commit();
                            }
                        }

                        if (saveDocument)
                        {
                            PIGpreviewManager pigManager = new PIGpreviewManager(settings);
                            // The preview output goes to the family's own folder.
                            string currentPath = System.IO.Path.GetDirectoryName(doc.PathName);
                            pigManager.Execute(doc, currentPath, false, view.SaveToFile, isDocumentOpen, false);
                        }

                        var revitVersion = -1;
                        Int32.TryParse(doc.Application.VersionNumber, out revitVersion);
                        // A fresh info entry is built from the saved path, and it records whether
                        // overridden settings were used.
                        var ffpInfo = FamilyFilePreProcessedInfo.CreateFamilyFileInfoList(new string[] { doc.PathName }, revitVersion, true).FirstOrDefault();
                        if (ffpInfo != null)
                        {
                            ffpInfo.IsOverriddenSettingUsed = settings.IsOverride;
                            return ffpInfo;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception shows a generic error dialog and falls through to return null.
                PIGDialogs.ShowOKDialog("Error processing family", PIGDialogStyle.Error);
            }
            finally
            {
                try
                {
                    // The document is closed even after a cancelled dialog, unless closing wasn't
                    // requested or the document was open before. Close errors are ignored.
                    if (closeDocAfter && !isDocumentOpen)
                    {
                        doc.Close(false);
                    }
                }
                catch { }
            }
            return default;
        }



        /// <summary>
        /// process list of families from filepath
        /// </summary>
        /// <param name="filePaths">List of file Paths to process</param>
        /// <param name="closeDocsAfter">Once finished should close it?</param>
        public List<FamilyFilePreProcessedInfo> FamilyStorageSettings(List<string> filePaths, bool closeDocsAfter = true, string[] openedFamilyDocuments = null)
        {
            List<Document> docs = new List<Document>();

            foreach (string filePath in filePaths)
            {
                // Every path is opened first, and the whole list is handed to the document
                // overload for one shared dialog.
                Document doc = PIGExternalApp.Application?.OpenDocumentFile(filePath);
                docs.Add(doc);
            }

            return FamilyStorageSettings(docs, closeDocsAfter, openedFamilyDocuments);
        }

        /// <summary>
        /// process families in Revit open Documents
        /// </summary>
        /// <param name="docs">List of family documents to process</param>
        /// <param name="closeDocsAfter">Once finished should close it?</param>
        public List<FamilyFilePreProcessedInfo> FamilyStorageSettings(List<Document> docs, bool closeDocsAfter = true, string[] openedFamilyDocuments = null)
        {

            try
            {
                //Use same settings for all loaded files
                PIGSettings settings = XMLLoadManager.LoadLocalSettings();
                // Starts as not overridden, so the dialog shows plain local settings unless a
                // family carries its own.
                settings.IsOverride = false;
                FamilySettingsOverrideView view = new FamilySettingsOverrideView();

                view.Settings = settings;
                // Both 2D and 3D sections are shown because the documents may mix family types.
                view.Show2D = true;
                view.Show3D = true;

                List<FamilyFilePreProcessedInfo> totalFiles = new List<FamilyFilePreProcessedInfo>();

                // The loop stops at the first document with stored settings. A lone document uses
                // its own settings. With several documents, the local settings are only flagged as
                // overridden.
                foreach (Document doc in docs)
                {
                    using (PIGFamilySettingsStorage storage = new PIGFamilySettingsStorage())
                    {
                        var loadedSettings = storage.TryLoadSettings(doc);
                        if (loadedSettings != null)
                        {
                            if (docs.Count == 1)
                            {
                                settings = loadedSettings;
                            }
                            else
                            {
                                settings.IsOverride = true;
                            }
                            break;
                        }
                    }
                }
                view.Settings = settings;

                if (view.ShowDialog() == true)
                {
                    // Every document gets the same choice and the same settings object.
                    foreach (Document doc in docs)
                    {
                        if (view.RemoveOverrides)
                        {
                            using (Transaction transaction = new Transaction(doc, "Remove PIG Settings"))
                            {
                                transaction.Start();
                                using (PIGFamilySettingsStorage storage = new PIGFamilySettingsStorage())
                                {
                                    storage.Reset(doc);
                                }
                                transaction.Commit();
                            }
                            // Because the settings object is shared, this also affects
                            // IsOverriddenSettingUsed for every document handled after it.
                            settings.IsOverride = false;
                        }
                        else if (view.SaveToFile)
                        {
                            using (Transaction transaction = new Transaction(doc, "Override PIG Settings"))
                            {
                                transaction.Start();
                                using (PIGFamilySettingsStorage storage = new PIGFamilySettingsStorage())
                                {
                                    storage.Save(doc, settings);
                                }
                                transaction.Commit();
                            }
                        }

                        PIGpreviewManager pigManager = new PIGpreviewManager(settings);
                        string currentPath = System.IO.Path.GetDirectoryName(doc.PathName);
                        var isDocOpen = (openedFamilyDocuments?.Contains(doc.PathName) ?? false);
                        // Unlike the single-document overload, the preview always runs here,
                        // saving into each document's own folder.
                        pigManager.Execute(doc, currentPath, false, view.SaveToFile, isDocOpen, false);
                        var revitVersion = -1;
                        Int32.TryParse(doc.Application.VersionNumber, out revitVersion);
                        var ffpInfo = FamilyFilePreProcessedInfo.CreateFamilyFileInfoList(new string[] { doc.PathName }, revitVersion, true).FirstOrDefault();
                        if (ffpInfo != null)
                        {
                            ffpInfo.IsOverriddenSettingUsed = settings.IsOverride;
                            totalFiles.Add(ffpInfo);
                        }
                    }
                }
                // Holds only documents for which info could be created, and is null if an
                // exception occurred.
                return totalFiles;
            }
            catch (Exception)
            {
                PIGDialogs.ShowOKDialog("Error processing family", PIGDialogStyle.Error);
            }
            finally
            {
                // Documents are closed here, also when the dialog is cancelled or processing
                // fails. A document that can't be closed is skipped.
                foreach (Document doc in docs)
                {
                    try
                    {
                        if (closeDocsAfter && !(openedFamilyDocuments?.Contains(doc.PathName) ?? false))
                        {
                            doc.Close(false);
                        }
                    }
                    catch { }
                }
            }
            return default;

        }
    }


}
