/*
 * Declares the whole surface of a PDF toolkit as one interface, so callers can create, load, edit,
 * draw on, render, print, encrypt and sign PDF documents without binding to a concrete class.
 * Nearly every member returns a plain int, double, string or byte[]. Ints returned by creation or
 * lookup calls act as handles that later calls take back as ...ID, Index, PageRef or FileHandle
 * parameters, and since all of these are int the compiler cannot tell one kind from another. Many
 * drawing and query members have no parameter naming a document, page, font or image, so they can
 * only act on state set earlier by the Select* members, which makes call order significant.
 * Members prefixed DA instead take an explicit FileHandle obtained from DAOpenFile or
 * DAOpenFileReadOnly.
 */
using System;

namespace Common.Interfaces
{
    /// <summary>
    /// Implementations carry mutable state from one call to the next: the selected document, page,
    /// font, image and renderer, the path being built, the text settings and saved states. Nothing
    /// in the interface keeps two interleaved call sequences on one instance apart, so each logical
    /// sequence of calls needs exclusive use of an instance. Members are grouped loosely by family
    /// and are not strictly alphabetical.
    /// </summary>
    public interface IDebenuPdfLibrary
    { 
        /// <summary>
        /// Extends the path started by StartPath. There is no radius or start-angle parameter, so
        /// both can only come from the path's current point relative to the given centre. For
        /// example, with the current point at (100, 0) and the centre at (0, 0), a TotalAngle of 90
        /// sweeps a quarter circle of radius 100. DrawPath, DrawPathEvenOdd, SetClippingPath and
        /// SetClippingPathEvenOdd take no geometry of their own, so they act on whatever the
        /// Add*ToPath calls have accumulated.
        /// </summary>
        int AddArcToPath(double CenterX, double CenterY, double TotalAngle);
        int AddBoxToPath(double Left, double Top, double Width, double Height);
        int AddCJKFont(int CJKFontID);
        /// <summary>
        /// Takes two control points and an end point but no start, so the segment begins at the
        /// path's current point. Under PDF's cubic Bézier model, CtA shapes the curve as it leaves
        /// the start and CtB shapes it as it arrives at (EndX, EndY). Afterwards (EndX, EndY)
        /// becomes the point that the next Add*ToPath call continues from.
        /// </summary>
        int AddCurveToPath(double CtAX, double CtAY, double CtBX, double CtBY, double EndX, double EndY);
        /// <summary>
        /// The int it returns is what AddFileAttachment and AddLinkToEmbeddedFile take back as
        /// EmbeddedFileID. EmbedFile and EmbedRelatedFile are the one-call alternatives: they take
        /// a title and a file name directly and hand back no ID that these two members could use.
        /// </summary>
        int AddEmbeddedFile(string FileName, string MIMEType);
        int AddFileAttachment(string Title, int EmbeddedFileID);
        int AddFormFieldChoiceSub(int Index, string SubName, string DisplayName);
        int AddFormFieldSub(int Index, string SubName);
        int AddFormFont(int FontID);
        int AddFreeTextAnnotation(double Left, double Top, double Width, double Height, string Text, int Angle, int Options);
        /// <summary>
        /// Keeps the parameters of AddFreeTextAnnotation in the same order and appends
        /// Transparency, so an existing call can be switched to this form by adding one argument at
        /// the end.
        /// </summary>
        int AddFreeTextAnnotationEx(double Left, double Top, double Width, double Height, string Text, int Angle, int Options, int Transparency);
        int AddGlobalJavaScript(string PackageName, string JavaScript);
        /// <summary>
        /// Returns an image ID. DrawImage, DrawScaledImage, FitImage, DrawRotatedImage and the
        /// Image* queries take no image ID, so they work on the image made current through
        /// SelectImage. Drawing or measuring any image other than the current one therefore
        /// requires a SelectImage call with the right ID first.
        /// </summary>
        int AddImageFromFile(string FileName, int Options);
        /// <summary>
        /// Offset and DataLength pick out a slice of the file, which lets an image stored inside a
        /// larger file be loaded in place. For example, Offset 1024 with DataLength 2048 covers
        /// bytes 1024 through 3071. Both are int, so no slice can start or extend past
        /// 2,147,483,647 bytes.
        /// </summary>
        int AddImageFromFileOffset(string FileName, int Offset, int DataLength, int Options);
        /// <summary>
        /// The in-memory counterpart of AddImageFromFile. The image arrives as raw bytes, and
        /// Options plays the same role as in the file form.
        /// </summary>
        int AddImageFromString(byte[] Source, int Options);
        int AddLGIDictToPage(string DictContent);
        int AddLineToPath(double EndX, double EndY);
        /// <summary>
        /// The link's clickable rectangle uses the Left, Top, Width, Height quartet shared by the
        /// other link, annotation and form-field placement members. DestID must come from
        /// NewDestination or GetNamedDestination.
        /// </summary>
        int AddLinkToDestination(double Left, double Top, double Width, double Height, int DestID, int Options);
        int AddLinkToEmbeddedFile(double Left, double Top, double Width, double Height, int EmbeddedFileID, string Title, string Contents, int IconType, int Transpareny);
        int AddLinkToFile(double Left, double Top, double Width, double Height, string FileName, int Page, double Position, int NewWindow, int Options);
        int AddLinkToFileDest(double Left, double Top, double Width, double Height, string FileName, string NamedDest, double Position, int NewWindow, int Options);
        /// <summary>
        /// Takes the destination inline as Zoom, DestType and four edge values. NewDestination,
        /// SetDestProperties, SetOpenActionDestinationFull and SetOutlineDestinationFull take the
        /// same group in the same order, so one set of destination values can be passed to any of
        /// them argument for argument.
        /// </summary>
        int AddLinkToFileEx(double Left, double Top, double Width, double Height, string FileName, int DestPage, int NewWindow, int Options, int Zoom, int DestType, double DestLeft, double DestTop, double DestRight, double DestBottom);
        int AddLinkToJavaScript(double Left, double Top, double Width, double Height, string JavaScript, int Options);
        int AddLinkToLocalFile(double Left, double Top, double Width, double Height, string FileName, int Options);
        int AddLinkToPage(double Left, double Top, double Width, double Height, int Page, double Position, int Options);
        int AddLinkToWeb(double Left, double Top, double Width, double Height, string Link, int Options);
        /// <summary>
        /// Two placements are involved here. Left and Top position the note itself and have no
        /// size, while PopupLeft, PopupTop, PopupWidth and PopupHeight size its pop-up. Open is an
        /// int flag rather than a bool, as are the other yes/no switches in this interface apart
        /// from LibraryLoaded's result.
        /// </summary>
        int AddNoteAnnotation(double Left, double Top, int AnnotType, double PopupLeft, double PopupTop, double PopupWidth, double PopupHeight, string Title, string Contents, double Red, double Green, double Blue, int Open);
        int AddOpenTypeFontFromFile(string FileName, int Options);
        int AddOpenTypeFontFromString(byte[] Source, int Options);
        int AddPageLabels(int Start, int Style, int Offset, string Prefix);
        int AddPageMatrix(double xscale, double yscale, double xoffset, double yoffset);
        /// <summary>
        /// The four AddRelativeLink* members mirror AddLinkToFile, AddLinkToFileDest,
        /// AddLinkToFileEx and AddLinkToLocalFile parameter for parameter. Only the member name
        /// tells the two families apart, so choosing between them decides how FileName is recorded,
        /// not how the call is shaped.
        /// </summary>
        int AddRelativeLinkToFile(double Left, double Top, double Width, double Height, string FileName, int Page, double Position, int NewWindow, int Options);
        int AddRelativeLinkToFileDest(double Left, double Top, double Width, double Height, string FileName, string NamedDest, double Position, int NewWindow, int Options);
        int AddRelativeLinkToFileEx(double Left, double Top, double Width, double Height, string FileName, int DestPage, int NewWindow, int Options, int Zoom, int DestType, double DestLeft, double DestTop, double DestRight, double DestBottom);
        int AddRelativeLinkToLocalFile(double Left, double Top, double Width, double Height, string FileName, int Options);
        /// <summary>
        /// Registers a spot color under ColorName with a CMYK alternative. SetFillColorSep,
        /// SetLineColorSep, SetTextColorSep, SetTextHighlightColorSep, SetTextUnderlineColorSep and
        /// the form-field ...Sep setters refer to it only by that name plus a Tint. A differently
        /// spelled name is therefore a different color as far as those calls are concerned.
        /// </summary>
        int AddSeparationColor(string ColorName, double C, double M, double Y, double K, int Options);
        int AddStampAnnotation(double Left, double Top, double Width, double Height, int StampType, string Title, string Contents, double Red, double Green, double Blue, int Options);
        int AddStampAnnotationFromImage(double Left, double Top, double Width, double Height, string FileName, string Title, string Contents, double Red, double Green, double Blue, int Options);
        int AddStampAnnotationFromImageID(double Left, double Top, double Width, double Height, int ImageID, string Title, string Contents, double Red, double Green, double Blue, int Options);
        int AddStandardFont(int StandardFontID);
        /// <summary>
        /// A subsetted font is built from only the characters listed in SubsetChars.
        /// UpdateTrueTypeSubsettedFont takes a fresh SubsetChars string, and it is the member that
        /// widens the set after creation.
        /// </summary>
        int AddSubsettedFont(string FontName, int CharsetIndex, string SubsetChars);
        int AddSVGAnnotationFromFile(double Left, double Top, double Width, double Height, string FileName, int Options);
        int AddSWFAnnotationFromFile(double Left, double Top, double Width, double Height, string FileName, string Title, int Options);
        int AddTextMarkupAnnotation(int MarkupType, double Left, double Top, double Width, double Height);
        int AddToFileList(string ListName, string FileName);
        int AddTrueTypeFont(string FontName, int Embed);
        int AddTrueTypeFontFromFile(string FileName);
        int AddTrueTypeFontFromString(byte[] Source);
        int AddRGBSeparationColor(string ColorName, double Red, double Green, double Blue, int Options);
        int AddFormFieldSubEx(int Index, string SubName, int Options);
        int AddTrueTypeSubsettedFont(string FontName, string SubsetChars, int Options);
        int AddUnicodeFontFromFile(string FontFileName, int EncodingOptions, int EmbedOptions);
        int AddUnicodeFont(string FontName, int EncodingOptions, int EmbedOptions);
        int AddTrueTypeSubsettedFontFromString(byte[] Source, string SubsetChars, int Options);
        int AddTrueTypeSubsettedFontFromFile(string FileName, string SubsetChars, int Options);
        int AddTrueTypeFontFromStringEx(byte[] Source, int Options);
        int AddTrueTypeFontFromFileEx(string FileName, int Options);
        /// <summary>
        /// Collects fonts under a string group name. DrawFontGroupText takes only that name and no
        /// FontID, so every font the group should draw from has to be added here before drawing.
        /// The FontID can come from any of the Add*Font members.
        /// </summary>
        int AddToUnicodeFontGroup(string FontGroupName, int FontID);
        /// <summary>
        /// SignProcessID comes from NewSignProcessFromFile or NewSignProcessFromString. Overlay
        /// text is one of the settings applied before EndSignProcessToFile or
        /// EndSignProcessToString produces the signed output.
        /// </summary>
        int AddSignProcessOverlayText(int SignProcessID, double XPos, double YPos, double TextSize, string LayerName, string OverlayText);
        int AddType1Font(string FileName);
        int AddU3DAnnotationFromFile(double Left, double Top, double Width, double Height, string FileName, int Options);
        /// <summary>
        /// Returns an AnalysisID. GetAnalysisInfo reads results from it one AnalysisItem at a time,
        /// and DeleteAnalysis releases it when the caller is done.
        /// </summary>
        int AnalyseFile(string InputFileName, string Password);
        int AnnotationCount();
        int AnsiStringResultLength();
        int AppendSpace(double RelativeSpace);
        /// <summary>
        /// Append grows a table at its end, while InsertTableColumns and InsertTableRows also take
        /// a Position. Both work on a TableID from CreateTable.
        /// </summary>
        int AppendTableColumns(int TableID, int NewColumnCount);
        int AppendTableRows(int TableID, int NewRowCount);
        int AppendText(string Text);
        int AppendToFile(string FileName);
        byte[] AppendToString(int AppendMode);
        int ApplyStyle(string StyleName);
        int AttachAnnotToForm(int Index);
        int BalanceContentStream();
        int BalancePageTree(int Options);
        /// <summary>
        /// Opens a bracket that EndPageUpdate closes. Keep every BeginPageUpdate paired with
        /// EndPageUpdate, including on paths where a call in between reports failure.
        /// </summary>
        int BeginPageUpdate();
        /// <summary>
        /// Returns a CaptureID. DrawCapturedPage, DrawCapturedPageMatrix, DrawRotatedCapturedPage,
        /// NewTilingPatternFromCapturedPage, SetFormFieldIcon, SetCapturedPageOptional and
        /// SetCapturedPageTransparencyGroup take it back. CapturePageEx adds an Options value and
        /// returns the same kind of ID.
        /// </summary>
        int CapturePage(int Page);
        int CapturePageEx(int Page, int Options);
        int CharWidth(int CharCode);
        int CheckFileCompliance(string InputFileName, string Password, int ComplianceTest, int Options);
        int CheckObjects();
        int CheckPageAnnots();
        int CheckPassword(string Password);
        int ClearFileList(string ListName);
        int ClearImage(int ImageID);
        int ClearPageLabels();
        int ClearTextFormatting();
        int CreateRenderer();
        int CloneOutlineAction(int OutlineID);
        int ClonePages(int StartPage, int EndPage, int RepeatCount);
        int CloseOutline(int OutlineID);
        int ClosePath();
        int CombineContentStreams();
        int CompareOutlines(int FirstOutlineID, int SecondOutlineID);
        int CompressContent();
        int CompressFonts(int Compress);
        int CompressImages(int Compress);
        int CompressPage();
        int ContentStreamCount();
        int ContentStreamSafe();
        /// <summary>
        /// RangeList describes pages as text rather than as a start and a count. DocumentID names
        /// the source document, which has to be one of the documents the instance holds, as listed
        /// through DocumentCount and GetDocumentID.
        /// </summary>
        int CopyPageRanges(int DocumentID, string RangeList);
        int CopyPageRangesEx(int DocumentID, string RangeList, int Options);
        int CreateNewObject();
        /// <summary>
        /// Returns the TableID that every table member takes. RowCount and ColumnCount set the
        /// initial grid. Afterwards the row and column counts change through AppendTableRows,
        /// AppendTableColumns, InsertTableRows and InsertTableColumns.
        /// </summary>
        int CreateTable(int RowCount, int ColumnCount);
        int DAAppendFile(int FileHandle);
        int DACapturePage(int FileHandle, int PageRef);
        int DACapturePageEx(int FileHandle, int PageRef, int Options);
        /// <summary>
        /// Ends the use of a FileHandle. Image lists and text-block lists obtained through DA calls
        /// have their own release members, DAReleaseImageList and DAReleaseTextBlocks.
        /// </summary>
        int DACloseFile(int FileHandle);
        int DADrawCapturedPage(int FileHandle, int DACaptureID, int DestPageRef, double PntLeft, double PntBottom, double PntWidth, double PntHeight);
        int DADrawRotatedCapturedPage(int FileHandle, int DACaptureID, int DestPageRef, double PntLeft, double PntBottom, double PntWidth, double PntHeight, double Angle);
        int DAEmbedFileStreams(int FileHandle, string RootPath);
        string DAExtractPageText(int FileHandle, int PageRef, int Options);
        /// <summary>
        /// Returns a TextBlockListID, which the DAGetTextBlock* readers take without any
        /// FileHandle, so the list is addressed on its own and is released with
        /// DAReleaseTextBlocks. The DASetTextExtraction* members also take no FileHandle, so their
        /// settings are not bound to one opened file.
        /// </summary>
        int DAExtractPageTextBlocks(int FileHandle, int PageRef, int ExtractOptions);
        /// <summary>
        /// Converts a page number into the PageRef that every DA page member expects. Page numbers
        /// and PageRefs are both int, so passing a page number where a PageRef belongs compiles
        /// without complaint yet names something else.
        /// </summary>
        int DAFindPage(int FileHandle, int Page);
        int DAGetAnnotationCount(int FileHandle, int PageRef);
        int DAGetFormFieldCount(int FileHandle);
        string DAGetFormFieldTitle(int FileHandle, int FieldIndex);
        string DAGetFormFieldValue(int FileHandle, int FieldIndex);
        byte[] DAGetImageDataToString(int FileHandle, int ImageListID, int ImageIndex);
        double DAGetImageDblProperty(int FileHandle, int ImageListID, int ImageIndex, int PropertyID);
        int DAGetImageIntProperty(int FileHandle, int ImageListID, int ImageIndex, int PropertyID);
        int DAGetImageListCount(int FileHandle, int ImageListID);
        string DAGetInformation(int FileHandle, string Key);
        int DAGetObjectCount(int FileHandle);
        byte[] DAGetObjectToString(int FileHandle, int ObjectNumber);
        double DAGetPageBox(int FileHandle, int PageRef, int BoxIndex, int Dimension);
        byte[] DAGetPageContentToString(int FileHandle, int PageRef);
        int DAGetPageCount(int FileHandle);
        double DAGetPageHeight(int FileHandle, int PageRef);
        /// <summary>
        /// Returns an ImageListID scoped to this FileHandle. DAGetImageListCount,
        /// DAGetImageIntProperty, DAGetImageDblProperty, DAGetImageDataToString and
        /// DASaveImageDataToFile each take both the handle and this ID. DAReleaseImageList frees
        /// it.
        /// </summary>
        int DAGetPageImageList(int FileHandle, int PageRef);
        double DAGetPageWidth(int FileHandle, int PageRef);
        string DAGetTextBlockAsString(int TextBlockListID, int Index);
        double DAGetTextBlockBound(int TextBlockListID, int Index, int BoundIndex);
        double DAGetTextBlockCharWidth(int TextBlockListID, int Index, int CharIndex);
        double DAGetTextBlockColor(int TextBlockListID, int Index, int ColorComponent);
        int DAGetTextBlockColorType(int TextBlockListID, int Index);
        int DAGetTextBlockCount(int TextBlockListID);
        string DAGetTextBlockFontName(int TextBlockListID, int Index);
        double DAGetTextBlockFontSize(int TextBlockListID, int Index);
        string DAGetTextBlockText(int TextBlockListID, int Index);
        int DAHasPageBox(int FileHandle, int PageRef, int BoxIndex);
        int DAHidePage(int FileHandle, int PageRef);
        int DAMovePage(int FileHandle, int PageRef, int TargetPageRef, int Options);
        int DANewPage(int FileHandle);
        int DANewPages(int FileHandle, int PageCount);
        int DANormalizePage(int FileHandle, int PageRef, int NormalizeOptions);
        /// <summary>
        /// Returns the FileHandle that the other DA members take. DAOpenFileReadOnly returns the
        /// same kind of handle. Pair every successful open with DACloseFile.
        /// </summary>
        int DAOpenFile(string InputFileName, string Password);
        int DAOpenFileReadOnly(string InputFileName, string Password);
        int DAPageRotation(int FileHandle, int PageRef);
        int DAReleaseImageList(int FileHandle, int ImageListID);
        int DAReleaseTextBlocks(int TextBlockListID);
        int DARemoveUsageRights(int FileHandle);
        /// <summary>
        /// DPI converts PDF points, which are 1/72 inch, into device pixels. For example, at 72 DPI
        /// a page 612 points wide spans 612 pixels, and at 144 DPI it spans 1224 pixels. DC is a
        /// native device-context handle carried as IntPtr, and the caller supplies it.
        /// </summary>
        int DARenderPageToDC(int FileHandle, int PageRef, double DPI, IntPtr DC);
        int DARenderPageToFile(int FileHandle, int PageRef, int Options, double DPI, string FileName);
        byte[] DARenderPageToString(int FileHandle, int PageRef, int Options, double DPI);
        int DARotatePage(int FileHandle, int PageRef, int Angle, int Options);
        int DASaveAsFile(int FileHandle, string OutputFileName);
        int DASaveImageDataToFile(int FileHandle, int ImageListID, int ImageIndex, string ImageFileName);
        int DASetInformation(int FileHandle, string Key, string NewValue);
        /// <summary>
        /// Unlike SetPageBox, which takes Left, Top, Width and Height, this member takes the box as
        /// two corner points, X1, Y1 and X2, Y2. Values prepared for one form have to be converted
        /// before they are passed to the other.
        /// </summary>
        int DASetPageBox(int FileHandle, int PageRef, int BoxIndex, double X1, double Y1, double X2, double Y2);
        int DASetPageLayout(int FileHandle, int NewPageLayout);
        int DASetPageMode(int FileHandle, int NewPageMode);
        int DASetPageSize(int FileHandle, int PageRef, double PntWidth, double PntHeight);
        int DASetTextExtractionArea(double Left, double Top, double Width, double Height);
        int DASetTextExtractionOptions(int OptionID, int NewValue);
        int DASetTextExtractionScaling(int Options, double Horizontal, double Vertical);
        int DASetTextExtractionWordGap(double NewWordGap);
        int DAShiftedHeader(int FileHandle);
        int Decrypt();
        int DecryptFile(string InputFileName, string OutputFileName, string Password);
        int DeleteAnalysis(int AnalysisID);
        int DeleteAnnotation(int Index);
        int DeleteContentStream();
        int DeleteFormField(int Index);
        int DeleteOptionalContentGroup(int OptionalContentGroupID);
        int DeletePageLGIDict(int DictIndex);
        /// <summary>
        /// Takes StartPage and a PageCount, so StartPage 3 with PageCount 2 means pages 3 and 4.
        /// ClonePages and the print and render members take StartPage and EndPage instead, where
        /// the same pages are written 3, 4. Passing 3, 4 here would instead cover pages 3 through
        /// 6, and because every argument is int the mix-up compiles.
        /// </summary>
        int DeletePages(int StartPage, int PageCount);
        int DocJavaScriptAction(string ActionType, string JavaScript);
        int DocumentCount();
        int DrawArc(double XPos, double YPos, double Radius, double StartAngle, double EndAngle, int Pie, int DrawOptions);
        int DrawBarcode(double Left, double Top, double Width, double Height, string Text, int Barcode, int Options);
        int DrawBox(double Left, double Top, double Width, double Height, int DrawOptions);
        int DrawCapturedPage(int CaptureID, double Left, double Top, double Width, double Height);
        /// <summary>
        /// The six doubles form a 2x3 affine matrix placing the captured page. With M11 = 2, M22 =
        /// 2, M12 = M21 = 0, MDX = 100 and MDY = 50, the point (10, 10) lands at (120, 70): it is
        /// doubled and then shifted. DrawImageMatrix, DrawHTMLTextMatrix, DrawHTMLTextBoxMatrix and
        /// DrawTextBoxMatrix take the same six values in the same order.
        /// </summary>
        int DrawCapturedPageMatrix(int CaptureID, double M11, double M12, double M21, double M22, double MDX, double MDY);
        int DrawCircle(double XPos, double YPos, double Radius, int DrawOptions);
        int DrawDataMatrixSymbol(double Left, double Top, double ModuleSize, string Text, int Encoding, int SymbolSize, int Options);
        int DrawEllipse(double XPos, double YPos, double Width, double Height, int DrawOptions);
        int DrawEllipticArc(double XPos, double YPos, double Width, double Height, double StartAngle, double EndAngle, int Pie, int DrawOptions);
        int DrawHTMLText(double Left, double Top, double Width, string HTMLText);
        string DrawHTMLTextBox(double Left, double Top, double Width, double Height, string HTMLText);
        string DrawHTMLTextBoxMatrix(double Width, double Height, string HTMLText, double M11, double M12, double M21, double M22, double MDX, double MDY);
        int DrawHTMLTextMatrix(double Width, string HTMLText, double M11, double M12, double M21, double M22, double MDX, double MDY);
        /// <summary>
        /// Takes no image ID, so it draws the image last made current with SelectImage into the
        /// given rectangle.
        /// </summary>
        int DrawImage(double Left, double Top, double Width, double Height);
        int DrawImageMatrix(double M11, double M12, double M21, double M22, double MDX, double MDY);
        int DrawIntelligentMailBarcode(double Left, double Top, double BarWidth, double FullBarHeight, double TrackerHeight, double SpaceWidth, string BarcodeData, int Options);
        int DrawLine(double StartX, double StartY, double EndX, double EndY);
        int DrawMultiLineText(double XPos, double YPos, string Delimiter, string Text);
        int DrawPath(int PathOptions);
        /// <summary>
        /// Differs from DrawPath only in the fill rule. Under even-odd, a point is inside when a
        /// ray from it crosses the path an odd number of times, so a square drawn inside another
        /// square leaves a hole. Under the nonzero rule, the same inner square is filled when both
        /// squares run in the same direction.
        /// </summary>
        int DrawPathEvenOdd(int PathOptions);
        int DAGetPageMode(int FileHandle);
        int DAGetPageLayout(int FileHandle);
        int DASetRenderArea(double Left, double Top, double Width, double Height);
        int DrawPDF417Symbol(double Left, double Top, string Text, int Options);
        int DrawPDF417SymbolEx(double Left, double Top, string Text, int Options, int FixedColumns, int FixedRows, int ErrorLevel, double ModuleSize, double HeightWidthRatio);
        int DrawPostScriptXObject(int PSRef);
        int DestroyRenderer();
        int DrawQRCode(double Left, double Top, double SymbolSize, string Text, int EncodeOptions, int DrawOptions);
        int DrawRotatedBox(double Left, double Bottom, double Width, double Height, double Angle, int DrawOptions);
        int DrawRotatedCapturedPage(int CaptureID, double Left, double Bottom, double Width, double Height, double Angle);
        int DrawRotatedImage(double Left, double Bottom, double Width, double Height, double Angle);
        int DrawRotatedMultiLineText(double XPos, double YPos, double Angle, string Delimiter, string Text);
        int DrawRotatedText(double XPos, double YPos, double Angle, string Text);
        int DrawRotatedTextBox(double Left, double Top, double Width, double Height, double Angle, string Text, int Options);
        int DrawRotatedTextBoxEx(double Left, double Top, double Width, double Height, double Angle, string Text, int Options, int Border, int Radius, int DrawOptions);
        int DrawRoundedBox(double Left, double Top, double Width, double Height, double Radius, int DrawOptions);
        int DrawRoundedRotatedBox(double Left, double Bottom, double Width, double Height, double Radius, double Angle, int DrawOptions);
        int DrawScaledImage(double Left, double Top, double Scale);
        int DrawFontGroupText(string FontGroupName, double XPos, double YPos, string Text);
        int DrawSpacedText(double XPos, double YPos, double Spacing, string Text);
        /// <summary>
        /// Unlike most draw members, it returns a double rather than an int status. It takes a row
        /// range and a Height budget, and GetTableLastDrawnRow reports the last row reached. A
        /// table longer than one page can therefore be laid out by drawing, reading the last drawn
        /// row, moving to another page and calling again from the row after it.
        /// </summary>
        double DrawTableRows(int TableID, double Left, double Top, double Height, int FirstRow, int LastRow);
        /// <summary>
        /// Has no font, size or color parameters, so the text is rendered with the font chosen by
        /// SelectFont and the values set by the SetText* members. Changing any of them affects
        /// every later text call until it is changed again.
        /// </summary>
        int DrawText(double XPos, double YPos, string Text);
        int DrawTextArc(double XPos, double YPos, double Radius, double Angle, string Text, int DrawOptions);
        int DrawTextBox(double Left, double Top, double Width, double Height, string Text, int Options);
        int DrawTextBoxMatrix(double Width, double Height, string Text, int Options, double M11, double M12, double M21, double M22, double MDX, double MDY);
        /// <summary>
        /// Wraps within Width. GetWrappedTextHeight and GetWrappedTextLineCount take the same Width
        /// and Text, so the space the text needs can be measured before drawing.
        /// </summary>
        int DrawWrappedText(double XPos, double YPos, double Width, string Text);
        int EditableContentStream();
        int EmbeddedFileCount();
        int EmbedFile(string Title, string FileName, string MIMEType);
        int EncapsulateContentStream();
        /// <summary>
        /// Packs eight int switches into the single int that Encrypt and EncryptFile take as
        /// Permissions. Building the value here keeps callers from assembling the flag bits
        /// themselves.
        /// </summary>
        int EncodePermissions(int CanPrint, int CanCopy, int CanChange, int CanAddNotes, int CanFillFields, int CanCopyAccess, int CanAssemble, int CanPrintFull);
        int Encrypt(string Owner, string User, int Strength, int Permissions);
        int EncryptFile(string InputFileName, string OutputFileName, string Owner, string User, int Strength, int Permissions);
        int EncryptionAlgorithm();
        int EncryptionStatus();
        int EncryptionStrength();
        int EncryptWithFingerprint(string Fingerprint);
        int DrawUniscribeText(double XPos, double YPos, string Text, int Options);
        int EndPageUpdate();
        int EmbedRelatedFile(string Title, string FileName, string MIMEType, string AFRelationship, int Options);
        int EndSignProcessToFile(int SignProcessID, string OutputFile);
        /// <summary>
        /// Runs the sign process to completion and returns the signed document as raw bytes.
        /// EndSignProcessToFile writes it to OutputFile instead. GetSignProcessResult then reports
        /// on the process, and ReleaseSignProcess frees the SignProcessID.
        /// </summary>
        byte[] EndSignProcessToString(int SignProcessID);
        byte[] ExtractFilePageContentToString(string InputFileName, string Password, int Page);
        int ExtractFilePages(string InputFileName, string Password, string OutputFileName, string RangeList);
        int ExtractFilePagesEx(string InputFileName, string Password, string OutputFileName, string RangeList, int Options);
        string ExtractFilePageText(string InputFileName, string Password, int Page, int Options);
        int ExtractFilePageTextBlocks(string InputFileName, string Password, int Page, int Options);
        int ExtractPageRanges(string RangeList);
        int ExtractPages(int StartPage, int PageCount);
        /// <summary>
        /// Works on the selected page and returns a TextBlockListID. GetTextBlockCount,
        /// GetTextBlockText, GetTextBlockBound and the other GetTextBlock* readers take that ID,
        /// and ReleaseTextBlocks frees it. The SetTextExtraction* members set the options this
        /// extraction uses.
        /// </summary>
        int ExtractPageTextBlocks(int ExtractOptions);
        int FileListCount(string ListName);
        string FileListItem(string ListName, int Index);
        int FindFonts();
        int FindFormFieldByTitle(string Title);
        int FindImages();
        int FitImage(double Left, double Top, double Width, double Height, int HAlign, int VAlign, int Rotate);
        int FitRotatedTextBox(double Left, double Top, double Width, double Height, double Angle, string Text, int Options);
        int FitTextBox(double Left, double Top, double Width, double Height, string Text, int Options);
        int FlattenAnnot(int Index, int Options);
        int FlattenAllFormFields(int Options);
        int FlattenFormField(int Index);
        int FontCount();
        string FontFamily();
        int FontHasKerning();
        string FontName();
        string FontReference();
        int FontSize();
        int FontType();
        int FormFieldCount();
        int FormFieldHasParent(int Index);
        int FormFieldJavaScriptAction(int Index, string ActionType, string JavaScript);
        int FormFieldWebLinkAction(int Index, string ActionType, string Link);
        int GetActionDest(int ActionID);
        string GetActionType(int ActionID);
        string GetActionURL(int ActionID);
        string GetAnalysisInfo(int AnalysisID, int AnalysisItem);
        int GetAnnotActionID(int Index);
        double GetAnnotDblProperty(int Index, int Tag);
        int GetAnnotDest(int Index);
        string GetAnnotEmbeddedFileName(int Index, int Options);
        int GetAnnotEmbeddedFileToFile(int Index, int Options, string FileName);
        byte[] GetAnnotEmbeddedFileToString(int Index, int Options);
        int GetAnnotIntProperty(int Index, int Tag);
        int GetAnnotQuadCount(int Index);
        double GetAnnotQuadPoints(int Index, int QuadNumber, int PointNumber);
        int GetAnnotSoundToFile(int Index, int Options, string SoundFileName);
        byte[] GetAnnotSoundToString(int Index, int Options);
        string GetAnnotStrProperty(int Index, int Tag);
        double GetBarcodeWidth(double NominalWidth, string Text, int Barcode);
        string GetBaseURL();
        /// <summary>
        /// The only member here that returns an IntPtr. It hands back a native drawing surface of
        /// the requested pixel size. LoadFromCanvasDC and NewPageFromCanvasDC take a DPI and
        /// Options but no handle, so they can only draw on the canvas created here.
        /// </summary>
        IntPtr GetCanvasDC(int CanvasWidth, int CanvasHeight);
        int GetCanvasDCEx(int CanvasWidth, int CanvasHeight, int ReferenceDC);
        string GetCatalogInformation(string Key);
        byte[] GetContentStreamToString();
        int GetCSDictEPSG(int CSDictID);
        int GetCSDictType(int CSDictID);
        string GetCSDictWKT(int CSDictID);
        string GetCustomInformation(string Key);
        string GetCustomKeys(int Location);
        string GetDefaultPrinterName();
        string GetDestName(int DestID);
        int GetDestPage(int DestID);
        int GetDestType(int DestID);
        double GetDestValue(int DestID, int ValueKey);
        string GetDocJavaScript(string ActionType);
        string GetDocumentFileName();
        int GetDocumentFileSize();
        int GetDocumentID(int Index);
        string GetDocumentIdentifier(int Part, int Options);
        string GetDocumentMetadata();
        int GetDocumentRepaired();
        string GetDocumentResourceList();
        int GetEmbeddedFileContentToFile(int Index, string FileName);
        byte[] GetEmbeddedFileContentToString(int Index);
        int GetEmbeddedFileID(int Index);
        int GetEmbeddedFileIntProperty(int Index, int Tag);
        string GetEmbeddedFileStrProperty(int Index, int Tag);
        string GetEncryptionFingerprint();
        string GetFileMetadata(string InputFileName, string Password);
        /// <summary>
        /// Outlines form a tree reached by ID rather than by collection. A full walk starts with
        /// GetFirstOutline, descends with GetFirstChildOutline, moves across with GetNextOutline
        /// and GetPrevOutline, and climbs with GetParentOutline. GetOutlineID offers index-based
        /// access by position instead.
        /// </summary>
        int GetFirstChildOutline(int OutlineID);
        int GetFirstOutline();
        int GetFontEncoding();
        int GetFontFlags(int FontFlagItemID);
        int GetFontID(int Index);
        int GetFontIsEmbedded();
        int GetFontIsSubsetted();
        int GetFontMetrics(int MetricType);
        int GetFontObjectNumber();
        int GetFormFieldActionID(int Index, string TriggerEvent);
        int GetFormFieldAlignment(int Index);
        int GetFormFieldAnnotFlags(int Index);
        double GetFormFieldBackgroundColor(int Index, int ColorComponent);
        int GetFormFieldBackgroundColorType(int Index);
        double GetFormFieldBorderColor(int Index, int ColorComponent);
        int GetFormFieldBorderColorType(int Index);
        double GetFormFieldBorderProperty(int Index, int PropKey);
        int GetFormFieldBorderStyle(int Index);
        /// <summary>
        /// Returns one edge per call, chosen by Edge, so reading a field's full rectangle takes
        /// four calls. GetPageBox, GetTextBound, DAGetPageBox and GetViewPortBBox follow the same
        /// pattern of one dimension per call.
        /// </summary>
        double GetFormFieldBound(int Index, int Edge);
        string GetFormFieldCaption(int Index);
        string GetFormFieldCaptionEx(int Index, int StringType);
        int GetFormFieldCheckStyle(int Index);
        string GetFormFieldChildTitle(int Index);
        int GetFormFieldChoiceType(int Index);
        double GetFormFieldColor(int Index, int ColorComponent);
        int GetFormFieldComb(int Index);
        string GetFormFieldDefaultValue(int Index);
        string GetFormFieldDescription(int Index);
        int GetFormFieldFlags(int Index);
        string GetFormFieldFontName(int Index);
        string GetFormFieldJavaScript(int Index, string ActionType);
        int GetFormFieldKidCount(int Index);
        int GetFormFieldKidTempIndex(int Index, int SubIndex);
        int GetFormFieldMaxLen(int Index);
        int GetFormFieldNoExport(int Index);
        int GetFormFieldPage(int Index);
        int GetFormFieldPrintable(int Index);
        int GetFormFieldReadOnly(int Index);
        int GetFormFieldRequired(int Index);
        string GetFormFieldRichTextString(int Index, string Key);
        int GetFormFieldRotation(int Index);
        int GetFormFieldSubCount(int Index);
        string GetFormFieldSubDisplayName(int Index, int SubIndex);
        string GetFormFieldSubmitActionString(int Index, string ActionType);
        string GetFormFieldSubName(int Index, int SubIndex);
        int GetFormFieldTabOrder(int Index);
        int GetFormFieldTabOrderEx(int Index, int Options);
        int GetFormFieldTextFlags(int Index, int ValueKey);
        double GetFormFieldTextSize(int Index);
        string GetFormFieldTitle(int Index);
        int GetFormFieldType(int Index);
        string GetFormFieldValue(int Index);
        string GetFormFieldValueByTitle(string Title);
        int GetFormFieldVisible(int Index);
        string GetFormFieldWebLink(int Index, string ActionType);
        int GetFormFontCount();
        string GetFormFontName(int FontIndex);
        string GetGlobalJavaScript(string PackageName);
        double GetHTMLTextHeight(double Width, string HTMLText);
        int GetHTMLTextLineCount(double Width, string HTMLText);
        double GetHTMLTextWidth(double MaxWidth, string HTMLText);
        int GetImageID(int Index);
        int GetImageListCount(int ImageListID);
        byte[] GetImageListItemDataToString(int ImageListID, int ImageIndex, int Options);
        double GetImageListItemDblProperty(int ImageListID, int ImageIndex, int PropertyID);
        string GetImageListItemFormatDesc(int ImageListID, int ImageIndex, int Options);
        int GetImageListItemIntProperty(int ImageListID, int ImageIndex, int PropertyID);
        /// <summary>
        /// Returns a MeasureDictID for the selected image. GetMeasureDictGCSDict and
        /// GetMeasureDictDCSDict turn it into CSDictIDs, which GetCSDictType, GetCSDictEPSG and
        /// GetCSDictWKT read. GetViewPortMeasureDict reaches the same chain from a viewport.
        /// </summary>
        int GetImageMeasureDict();
        int GetImagePageCount(string FileName);
        int GetImagePageCountFromString(byte[] Source);
        int GetImagePtDataDict();
        string GetInformation(int Key);
        string GetInstalledFontsByCharset(int CharsetIndex, int Options);
        string GetInstalledFontsByCodePage(int CodePage, int Options);
        int GetKerning(string CharPair);
        string GetLatestPrinterNames();
        int GetMaxObjectNumber();
        int GetMeasureDictBoundsCount(int MeasureDictID);
        double GetMeasureDictBoundsItem(int MeasureDictID, int ItemIndex);
        int GetMeasureDictCoordinateSystem(int MeasureDictID);
        int GetMeasureDictDCSDict(int MeasureDictID);
        int GetMeasureDictGCSDict(int MeasureDictID);
        int GetMeasureDictGPTSCount(int MeasureDictID);
        double GetMeasureDictGPTSItem(int MeasureDictID, int ItemIndex);
        int GetMeasureDictLPTSCount(int MeasureDictID);
        double GetMeasureDictLPTSItem(int MeasureDictID, int ItemIndex);
        int GetMeasureDictPDU(int MeasureDictID, int UnitIndex);
        int GetNamedDestination(string DestName);
        int GetNextOutline(int OutlineID);
        int GetObjectCount();
        int GetObjectDecodeError(int ObjectNumber);
        byte[] GetObjectToString(int ObjectNumber);
        int GetOpenActionDestination();
        string GetOpenActionJavaScript();
        int GetOptionalContentConfigCount();
        int GetOptionalContentConfigLocked(int OptionalContentConfigID, int OptionalContentGroupID);
        int GetOptionalContentConfigOrderCount(int OptionalContentConfigID);
        int GetOptionalContentConfigOrderItemID(int OptionalContentConfigID, int ItemIndex);
        string GetOptionalContentConfigOrderItemLabel(int OptionalContentConfigID, int ItemIndex);
        int GetOptionalContentConfigOrderItemLevel(int OptionalContentConfigID, int ItemIndex);
        int GetOptionalContentConfigOrderItemType(int OptionalContentConfigID, int ItemIndex);
        int GetOptionalContentConfigState(int OptionalContentConfigID, int OptionalContentGroupID);
        int GetOptionalContentGroupID(int Index);
        string GetOptionalContentGroupName(int OptionalContentGroupID);
        int GetOptionalContentGroupPrintable(int OptionalContentGroupID);
        int GetOptionalContentGroupVisible(int OptionalContentGroupID);
        int GetOrigin();
        int GetOutlineActionID(int OutlineID);
        double GetOutlineColor(int OutlineID, int ColorComponent);
        int GetOutlineDest(int OutlineID);
        int GetOutlineID(int Index);
        string GetOutlineJavaScript(int OutlineID);
        int GetOutlineObjectNumber(int OutlineID);
        string GetOutlineOpenFile(int OutlineID);
        int GetOutlinePage(int OutlineID);
        int GetOutlineStyle(int OutlineID);
        string GetOutlineWebLink(int OutlineID);
        double GetPageBox(int BoxType, int Dimension);
        string GetPageColorSpaces(int Options);
        byte[] GetPageContentToString();
        int GetPageImageList(int Options);
        string GetPageJavaScript(string ActionType);
        string GetPageLabel(int Page);
        int GetPageLayout();
        string GetPageLGIDictContent(int DictIndex);
        int GetPageLGIDictCount();
        byte[] GetPageMetricsToString(int StartPage, int EndPage, int Options);
        int GetPageMode();
        string GetPageText(int ExtractOptions);
        double GetPageUserUnit();
        int GetPageViewPortCount();
        int GetPageViewPortID(int Index);
        int GetParentOutline(int OutlineID);
        int GetPrevOutline(int OutlineID);
        string GetPrinterBins(string PrinterName);
        byte[] GetPrinterDevModeToString(string PrinterName);
        string GetPrinterMediaTypes(string PrinterName);
        string GetPrinterNames();
        byte[] GetPrintPreviewBitmapToString(string PrinterName, int PreviewPage, int PrintOptions, int MaxDimension, int PreviewOptions);
        double GetRenderScale();
        int GetSignProcessByteRange(int SignProcessID, int ArrayPosition);
        int GetSignProcessResult(int SignProcessID);
        /// <summary>
        /// StringListID values come from members that return lists of strings. Items are read one
        /// at a time with GetStringListItem, and each list is freed with ReleaseStringList.
        /// </summary>
        int GetStringListCount(int StringListID);
        string GetStringListItem(int StringListID, int ItemIndex);
        /// <summary>
        /// Tag chooses which cell property to read. The Dbl, Int and Str variants split the
        /// properties by value type, so the Tag passed must belong to the variant being called.
        /// </summary>
        double GetTableCellDblProperty(int TableID, int RowNumber, int ColumnNumber, int Tag);
        int GetTableCellIntProperty(int TableID, int RowNumber, int ColumnNumber, int Tag);
        string GetTableCellStrProperty(int TableID, int RowNumber, int ColumnNumber, int Tag);
        int GetTableColumnCount(int TableID);
        int GetTableLastDrawnRow(int TableID);
        int GetMeasurementUnits();
        byte[] GetFontCharacterCodesToString(string InputText);
        int GetTableRowCount(int TableID);
        int GetNeedAppearances();
        string GetTabOrderMode();
        string GetTempPath();
        double GetTextAscent();
        string GetTextBlockAsString(int TextBlockListID, int Index);
        double GetTextBlockBound(int TextBlockListID, int Index, int BoundIndex);
        double GetTextBlockCharWidth(int TextBlockListID, int Index, int CharIndex);
        double GetTextBlockColor(int TextBlockListID, int Index, int ColorComponent);
        int GetTextBlockColorType(int TextBlockListID, int Index);
        int GetTextBlockCount(int TextBlockListID);
        string GetTextBlockFontName(int TextBlockListID, int Index);
        double GetTextBlockFontSize(int TextBlockListID, int Index);
        string GetTextBlockText(int TextBlockListID, int Index);
        double GetTextBound(int Edge);
        double GetTextDescent();
        double GetTextHeight();
        double GetTextSize();
        double GetScale();
        double GetPDF417SymbolWidth(string Text, int Options, int FixedColumns, int FixedRows, int ErrorLevel, double ModuleSize, double HeightWidthRatio);
        double GetPDF417SymbolHeight(string Text, int Options, int FixedColumns, int FixedRows, int ErrorLevel, double ModuleSize, double HeightWidthRatio);
        double GetTextWidth(string Text);
        string GetUnicodeCharactersFromEncoding(int Encoding);
        int GetViewerPreferences(int Option);
        double GetViewPortBBox(int ViewPortID, int Dimension);
        int GetViewPortMeasureDict(int ViewPortID);
        string GetViewPortName(int ViewPortID);
        int GetViewPortPtDataDict(int ViewPortID);
        string GetWrappedText(double Width, string Delimiter, string Text);
        /// <summary>
        /// Shares Width, Delimiter and Text with GetWrappedText, so the two can be called with
        /// identical arguments to inspect the same wrapping.
        /// </summary>
        string GetWrappedTextBreakString(double Width, string Delimiter, string Text);
        double GetWrappedTextHeight(double Width, string Text);
        int GetWrappedTextLineCount(double Width, string Text);
        int GetXFAFormFieldCount();
        string GetXFAFormFieldName(int Index);
        string GetXFAFormFieldNames(string Delimiter);
        string GetXFAFormFieldValue(string XFAFieldName);
        byte[] GetXFAToString(int Options);
        int GlobalJavaScriptCount();
        string GlobalJavaScriptPackageName(int Index);
        int HasFontResources();
        int HasPageBox(int BoxType);
        int HidePage();
        int ImageCount();
        int ImageFillColor();
        int ImageHeight();
        int ImageHorizontalResolution();
        int ImageResolutionUnits();
        int ImageType();
        int ImageVerticalResolution();
        int ImageWidth();
        int ImportEMFFromFile(string FileName, int FontOptions, int GeneralOptions);
        int InsertPages(int StartPage, int PageCount);
        int InsertTableColumns(int TableID, int Position, int NewColumnCount);
        int InsertTableRows(int TableID, int Position, int NewRowCount);
        int IsAnnotFormField(int Index);
        int IsLinearized();
        int IsTaggedPDF();
        /// <summary>
        /// Most members report only an int. LastErrorCode gives the error for the most recent call,
        /// so it has to be read before any other call replaces it.
        /// </summary>
        int LastErrorCode();
        string LastRenderError();
        /// <summary>
        /// The only member that returns bool. It tells whether the underlying library is available
        /// before any other member is called.
        /// </summary>
        bool LibraryLoaded();
        string LibraryVersion();
        string LibraryVersionEx();
        string LicenseInfo();
        int LinearizeFile(string InputFileName, string Password, string OutputFileName, int Options);
        int LoadFromCanvasDC(double DPI, int Options);
        /// <summary>
        /// Loads a document from disk, with Password for encrypted files. LoadFromString takes the
        /// same content as a byte[]. The loaded document becomes what the selection-based members
        /// act on, alongside any others tracked through DocumentCount and GetDocumentID.
        /// </summary>
        int LoadFromFile(string FileName, string Password);
        int LoadFromString(byte[] Source, string Password);
        int LoadState();
        /// <summary>
        /// DocumentID comes from GetDocumentID. The merge combines that document into the currently
        /// selected one, so SelectDocument must point at the destination first.
        /// </summary>
        int MergeDocument(int DocumentID);
        /// <summary>
        /// Reads the file names collected under ListName by AddToFileList. FileListCount and
        /// FileListItem inspect the list, and ClearFileList empties it. MergeFileListFast takes the
        /// same two arguments.
        /// </summary>
        int MergeFileList(string ListName, string OutputFileName);
        int MergeFileListFast(string ListName, string OutputFileName);
        int MergeFiles(string FirstFileName, string SecondFileName, string OutputFileName);
        int MergeTableCells(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn);
        int MoveContentStream(int FromPosition, int ToPosition);
        int MoveOutlineAfter(int OutlineID, int SiblingID);
        int MoveOutlineBefore(int OutlineID, int SiblingID);
        int MovePage(int NewPosition);
        int MovePath(double NewX, double NewY);
        int MultiplyScale(double MultScaleBy);
        int NewChildFormField(int Index, string Title, int FieldType);
        int NewContentStream();
        string NewCustomPrinter(string OriginalPrinterName);
        /// <summary>
        /// Returns a DestID for AddLinkToDestination, NewNamedDestination and SetDestProperties.
        /// Zoom and DestType together with Left, Top, Right and Bottom describe the view, and the
        /// edge values are read according to DestType.
        /// </summary>
        int NewDestination(int DestPage, int Zoom, int DestType, double Left, double Top, double Right, double Bottom);
        int NewDocument();
        int NewFormField(string Title, int FieldType);
        int NewInternalPrinterObject(int Options);
        int NewNamedDestination(string DestName, int DestID);
        int NewOptionalContentGroup(string GroupName);
        /// <summary>
        /// Parent is an OutlineID under which the entry is placed. The returned OutlineID is what
        /// every Outline member takes. NewStaticOutline creates an entry with a Parent and Title
        /// but no destination page.
        /// </summary>
        int NewOutline(int Parent, string Title, int DestPage, double DestPosition);
        int NewPage();
        int NewPageFromCanvasDC(double DPI, int Options);
        int NewPages(int PageCount);
        /// <summary>
        /// Registers a shader under ShaderName. SetFillShader, SetLineShader and SetTextShader
        /// refer to it only by that name. Start and end colors are given per channel, and Extend is
        /// an int flag.
        /// </summary>
        int NewCMYKAxialShader(string ShaderName, double StartX, double StartY, double StartCyan, double StartMagenta, double StartYellow, double StartBlack, double EndX, double EndY, double EndCyan, double EndMagenta, double EndYellow, double EndBlack, int Extend);
        int NewPostScriptXObject(string PS);
        int NewRGBAxialShader(string ShaderName, double StartX, double StartY, double StartRed, double StartGreen, double StartBlue, double EndX, double EndY, double EndRed, double EndGreen, double EndBlue, int Extend);
        /// <summary>
        /// Starts a signing workflow and returns the SignProcessID that every SetSignProcess*
        /// member and both EndSignProcess members take. Settings are applied between this call and
        /// EndSignProcessToFile or EndSignProcessToString.
        /// </summary>
        int NewSignProcessFromFile(string InputFile, string Password);
        int NewSignProcessFromString(byte[] Source, string Password);
        int NewStaticOutline(int Parent, string Title);
        int NewTilingPatternFromCapturedPage(string PatternName, int CaptureID);
        /// <summary>
        /// Maintains a name list with add, count, get and three removal forms: all entries, by
        /// index or by name. Fonts are matched against it by FontName string.
        /// </summary>
        int NoEmbedFontListAdd(string FontName);
        int NoEmbedFontListCount();
        string NoEmbedFontListGet(int Index);
        int NoEmbedFontListRemoveAll();
        int NoEmbedFontListRemoveIndex(int Index);
        int NoEmbedFontListRemoveName(string FontName);
        int NormalizePage(int NormalizeOptions);
        int OpenOutline(int OutlineID);
        int OptionalContentGroupCount();
        int OutlineCount();
        string OutlineTitle(int OutlineID);
        int PageCount();
        int PageHasFontResources(int PageNumber);
        int PDFiumPrintDocument(string PrinterName, int StartPage, int EndPage, int Options);
        double PageHeight();
        int PageJavaScriptAction(string ActionType, string JavaScript);
        int PageRotation();
        double PageWidth();
        int PrintDocument(string PrinterName, int StartPage, int EndPage, int Options);
        int PrintDocumentToFile(string PrinterName, int StartPage, int EndPage, int Options, string FileName);
        int PrintMode(int Mode);
        int PrintOptions(int PageScaling, int AutoRotateCenter, string Title);
        int PrintPages(string PrinterName, string PageRanges, int Options);
        int PrintPagesToFile(string PrinterName, string PageRanges, int Options, string FileName);
        int ReleaseImage(int ImageID);
        int ReleaseImageList(int ImageListID);
        /// <summary>
        /// The only member with no result, so a failure to release cannot be reported through the
        /// return value. After it runs, LibraryLoaded is the member that reports whether the
        /// library is still available.
        /// </summary>
        void ReleaseLibrary();
        int ReleaseSignProcess(int SignProcessID);
        int ReleaseStringList(int StringListID);
        /// <summary>
        /// Frees a TextBlockListID from ExtractPageTextBlocks or ExtractFilePageTextBlocks.
        /// ReleaseImage, ReleaseImageList, ReleaseStringList, ReleaseSignProcess, DeleteAnalysis
        /// and DestroyRenderer close the other handle kinds. Each release balances the call that
        /// produced the handle.
        /// </summary>
        int ReleaseTextBlocks(int TextBlockListID);
        int RemoveAppearanceStream(int Index);
        int RemoveCustomInformation(string Key);
        int RemoveDocument(int DocumentID);
        int RemoveEmbeddedFile(int Index);
        int RemoveFormFieldBackgroundColor(int Index);
        int RemoveFormFieldBorderColor(int Index);
        int RemoveFormFieldChoiceSub(int Index, string SubName);
        int RemoveGlobalJavaScript(string PackageName);
        int RemoveOpenAction();
        int RemoveOutline(int OutlineID);
        int RemovePageBox(int BoxType);
        int RemoveSharedContentStreams();
        int RemoveStyle(string StyleName);
        int RemoveUsageRights();
        int RemoveXFAEntries(int Options);
        int ReduceSize(int Options);
        /// <summary>
        /// Takes pages as a text PageRanges value, whereas RenderDocumentToFile takes StartPage and
        /// EndPage. The same pages need different argument forms depending on which of the two is
        /// used.
        /// </summary>
        int RenderAsMultipageTIFFToFile(double DPI, string PageRanges, int ImageOptions, int OutputOptions, string FileName);
        int RenderDocumentToFile(double DPI, int StartPage, int EndPage, int Options, string FileName);
        int RenderPageToDC(double DPI, int Page, IntPtr DC);
        int RenderPageToFile(double DPI, int Page, int Options, string FileName);
        byte[] RenderPageToString(double DPI, int Page, int Options);
        int ReplaceFonts(int Options);
        int ReplaceImage(int OriginalImageID, int NewImageID);
        int ReplaceTag(string Tag, string NewValue);
        int RequestPrinterStatus(int StatusCommand);
        int RetrieveCustomDataToFile(string Key, string FileName, int Location);
        byte[] RetrieveCustomDataToString(string Key, int Location);
        int ReverseImage(int Reset);
        int RotatePage(int PageRotation);
        int SaveFontToFile(string FileName);
        int SaveImageListItemDataToFile(int ImageListID, int ImageIndex, int Options, string ImageFileName);
        int SaveImageToFile(string FileName);
        byte[] SaveImageToString();
        /// <summary>
        /// Pairs with LoadState. Graphics settings changed between a SaveState and its LoadState
        /// can be restored, and calls need to stay balanced so that each LoadState matches the most
        /// recent unmatched SaveState.
        /// </summary>
        int SaveState();
        int SaveStyle(string StyleName);
        int SaveToFile(string FileName);
        /// <summary>
        /// Like each ...ToString member in this interface, it returns byte[] rather than string.
        /// The result is raw file data, so it should be stored or passed on as bytes, because
        /// decoding it as text can alter binary content.
        /// </summary>
        byte[] SaveToString();
        int SecurityInfo(int SecurityItem);
        int SelectContentStream(int NewIndex);
        /// <summary>
        /// Makes DocumentID current for every member that names no document. SelectedDocument reads
        /// the current choice back, which lets a caller restore it after working on another
        /// document.
        /// </summary>
        int SelectDocument(int DocumentID);
        int SelectedDocument();
        int SelectedFont();
        int SelectedImage();
        int SelectedPage();
        int SelectFont(int FontID);
        int SelectImage(int ImageID);
        /// <summary>
        /// Sets the page that page-level members act on, since DrawText, PageWidth, RotatePage and
        /// similar calls carry no page number. SelectedPage reads it back.
        /// </summary>
        int SelectPage(int PageNumber);
        int SelectRenderer(int RendererID);
        int SetActionURL(int ActionID, string NewURL);
        int SetAnnotBorderColor(int Index, double Red, double Green, double Blue);
        int SetAnnotBorderStyle(int Index, double Width, int Style, double DashOn, double DashOff);
        int SetAnnotContents(int Index, string NewContents);
        int SetAnnotDblProperty(int Index, int Tag, double NewValue);
        int SetAnnotIntProperty(int Index, int Tag, int NewValue);
        int SetAnnotOptional(int Index, int OptionalContentGroupID);
        /// <summary>
        /// A quad is four corner points, which is why it takes eight coordinates X1 through Y4.
        /// QuadNumber chooses which quad of the annotation to set, and GetAnnotQuadCount and
        /// GetAnnotQuadPoints read the quads back one value at a time.
        /// </summary>
        int SetAnnotQuadPoints(int Index, int QuadNumber, double X1, double Y1, double X2, double Y2, double X3, double Y3, double X4, double Y4);
        int SetAnnotRect(int Index, double Left, double Top, double Width, double Height);
        int SetAnnotStrProperty(int Index, int Tag, string NewValue);
        int SetAnsiMode(int NewAnsiMode);
        int SetAppendInputFromString(byte[] Source);
        int SetBaseURL(string NewBaseURL);
        int SetBlendMode(int BlendMode);
        int SetBreakString(string NewBreakString);
        int SetCairoFileName(string FileName);
        int SetCapturedPageOptional(int CaptureID, int OptionalContentGroupID);
        int SetCapturedPageTransparencyGroup(int CaptureID, int CS, int Isolate, int Knockout);
        int SetCatalogInformation(string Key, string NewValue);
        int SetCharWidth(int CharCode, int NewWidth);
        int SetClippingPath();
        int SetClippingPathEvenOdd();
        int SetCompatibility(int CompatibilityItem, int CompatibilityMode);
        int SetContentStreamFromString(byte[] Source);
        int SetContentStreamOptional(int OptionalContentGroupID);
        int SetCropBox(double Left, double Top, double Width, double Height);
        int SetCSDictEPSG(int CSDictID, int NewEPSG);
        int SetCSDictType(int CSDictID, int NewDictType);
        int SetCSDictWKT(int CSDictID, string NewWKT);
        int SetCustomInformation(string Key, string NewValue);
        /// <summary>
        /// The pattern is passed as a string, unlike SetLineDash, which takes just one on-length
        /// and one off-length. DashPhase shifts where in the pattern the line starts.
        /// </summary>
        int SetCustomLineDash(string DashPattern, double DashPhase);
        int SetDecodeMode(int NewDecodeMode);
        int SetDestProperties(int DestID, int Zoom, int DestType, double Left, double Top, double Right, double Bottom);
        int SetDestValue(int DestID, int ValueKey, double NewValue);
        int SetDocumentMetadata(string XMP);
        int SetDPLRFileName(string FileName);
        int SetEmbeddedFileStrProperty(int Index, int Tag, string NewValue);
        int SetFillColor(double Red, double Green, double Blue);
        int SetFillColorCMYK(double C, double M, double Y, double K);
        int SetFillColorSep(string ColorName, double Tint);
        int SetFillShader(string ShaderName);
        int SetFillTilingPattern(string PatternName);
        int SetFindImagesMode(int NewFindImagesMode);
        int SetFontEncoding(int Encoding);
        /// <summary>
        /// Takes eight separate int switches. Each call sets every flag, so a caller changing one
        /// flag has to pass the current values of the other seven as well.
        /// </summary>
        int SetFontFlags(int Fixed, int Serif, int Symbolic, int Script, int Italic, int AllCap, int SmallCap, int ForceBold);
        int SetFormFieldAlignment(int Index, int Alignment);
        int SetFormFieldAnnotFlags(int Index, int NewFlags);
        int SetFormFieldBackgroundColor(int Index, double Red, double Green, double Blue);
        int SetFormFieldBackgroundColorCMYK(int Index, double C, double M, double Y, double K);
        int SetFormFieldBackgroundColorGray(int Index, double Gray);
        int SetFormFieldBackgroundColorSep(int Index, string ColorName, double Tint);
        int SetFormFieldBorderColor(int Index, double Red, double Green, double Blue);
        int SetFormFieldBorderColorCMYK(int Index, double C, double M, double Y, double K);
        int SetFormFieldBorderColorGray(int Index, double Gray);
        int SetFormFieldBorderColorSep(int Index, string ColorName, double Tint);
        int SetFormFieldBorderStyle(int Index, double Width, int Style, double DashOn, double DashOff);
        int SetFormFieldBounds(int Index, double Left, double Top, double Width, double Height);
        int SetFormFieldCalcOrder(int Index, int Order);
        int SetFormFieldCaption(int Index, string NewCaption);
        int SetFormFieldCheckStyle(int Index, int CheckStyle, int Position);
        int SetFormFieldChildTitle(int Index, string NewTitle);
        int SetFormFieldChoiceSub(int Index, int SubIndex, string SubName, string DisplayName);
        int SetFormFieldChoiceType(int Index, int ChoiceType);
        int SetFormFieldColor(int Index, double Red, double Green, double Blue);
        int SetFormFieldColorCMYK(int Index, double C, double M, double Y, double K);
        int SetFormFieldColorSep(int Index, string ColorName, double Tint);
        int SetFormFieldComb(int Index, int Comb);
        int SetFormFieldDefaultValue(int Index, string NewDefaultValue);
        int SetFormFieldDescription(int Index, string NewDescription);
        int SetFormFieldFlags(int Index, int NewFlags);
        int SetFormFieldFont(int Index, int FontIndex);
        int SetFormFieldHighlightMode(int Index, int NewMode);
        int SetFormFieldIcon(int Index, int IconType, int CaptureID);
        int SetFormFieldIconStyle(int Index, int Placement, int Scale, int ScaleType, int HorizontalShift, int VerticalShift);
        int SetFormFieldMaxLen(int Index, int NewMaxLen);
        int SetFormFieldNoExport(int Index, int NoExport);
        int SetFormFieldOptional(int Index, int OptionalContentGroupID);
        int SetFormFieldPage(int Index, int NewPage);
        int SetFormFieldPrintable(int Index, int Printable);
        int SetFormFieldReadOnly(int Index, int ReadOnly);
        int SetFormFieldRequired(int Index, int Required);
        int SetFormFieldResetAction(int Index, string ActionType);
        int SetFormFieldRichTextString(int Index, string Key, string NewValue);
        int SetFormFieldRotation(int Index, int Angle);
        int SetFormFieldSignatureImage(int Index, int ImageID, int Options);
        int SetFormFieldStandardFont(int Index, int StandardFontID);
        int SetFormFieldSubmitAction(int Index, string ActionType, string Link);
        int SetFormFieldLockAction(int Index, int LockAction, string FieldList, string Delimiter);
        int SetFormFieldCustomDict(int Index, string Key, string NewValue, int StorageType, int Options);
        int SetFormFieldCheckboxColor(int Index, int SetType, double Red, double Green, double Blue);
        /// <summary>
        /// Takes both a FontID and a FontReference string. FontReference() returns the reference of
        /// the selected font, so selecting the FontID and reading its reference keeps the two
        /// arguments consistent.
        /// </summary>
        int SetFormFieldAppearanceFromString(int Index, byte[] Source, int FontID, string FontReference);
        int SelectedRenderer();
        int SetFormFieldDefaultValueEx(int Index, string NewDefaultValue, int Options);
        int SetFormFieldFormatMode(int NewFormatMode);
        int SetFormFieldSubmitActionEx(int Index, string ActionType, string Link, int Flags);
        int SetFormFieldTabOrder(int Index, int Order);
        int SetFormFieldMetadata(int Index, string XMP);
        int SetFormFieldTextFlags(int Index, int Multiline, int Password, int FileSelect, int DoNotSpellCheck, int DoNotScroll);
        int SetFormFieldTextSize(int Index, double NewTextSize);
        int SetFormFieldTitle(int Index, string NewTitle);
        int SetFormFieldValueEx(int Index, string NewValue, int Options);
        int SetFormFieldValue(int Index, string NewValue);
        int SetFormFieldValueByTitle(string Title, string NewValue);
        int SetFormFieldVisible(int Index, int Visible);
        int SetGDIPlusFileName(string DLLFileName);
        int SetGDIPlusOptions(int OptionID, int NewValue);
        int SetHeaderCommentsFromString(byte[] Source);
        int SetHTMLBoldFont(string FontSet, int FontID);
        int SetHTMLBoldItalicFont(string FontSet, int FontID);
        int SetHTMLItalicFont(string FontSet, int FontID);
        int SetHTMLNormalFont(string FontSet, int FontID);
        int SetImageAsMask(int MaskType);
        int SetImageMask(double FromRed, double FromGreen, double FromBlue, double ToRed, double ToGreen, double ToBlue);
        int SetImageMaskCMYK(double FromC, double FromM, double FromY, double FromK, double ToC, double ToM, double ToY, double ToK);
        int SetImageMaskFromImage(int ImageID);
        int SetImageOptional(int OptionalContentGroupID);
        int SetImageResolution(int Horizontal, int Vertical, int Units);
        int SetInformation(int Key, string NewValue);
        int SetJavaScriptMode(int JSMode);
        int SetJPEGQuality(int Quality);
        int SetKerning(string CharPair, int Adjustment);
        int SetLineCap(int LineCap);
        int SetLineColor(double Red, double Green, double Blue);
        int SetLineColorCMYK(double C, double M, double Y, double K);
        int SetLineColorSep(string ColorName, double Tint);
        int SetLineDash(double DashOn, double DashOff);
        int SetLineDashEx(string DashValues);
        int SetLineJoin(int LineJoin);
        int SetLineShader(string ShaderName);
        int SetLineWidth(double LineWidth);
        int SetMarkupAnnotStyle(int Index, double Red, double Green, double Blue, double Transparency);
        /// <summary>
        /// Sets how many bounds values the dictionary holds. Call it before
        /// SetMeasureDictBoundsItem so that every ItemIndex written falls within the new count. The
        /// GPTS and LPTS pairs follow the same count-then-items order.
        /// </summary>
        int SetMeasureDictBoundsCount(int MeasureDictID, int NewCount);
        int SetMeasureDictBoundsItem(int MeasureDictID, int ItemIndex, double NewValue);
        int SetMeasureDictCoordinateSystem(int MeasureDictID, int CoordinateSystemID);
        int SetMeasureDictGPTSCount(int MeasureDictID, int NewCount);
        int SetMeasureDictGPTSItem(int MeasureDictID, int ItemIndex, double NewValue);
        int SetMeasureDictLPTSCount(int MeasureDictID, int NewCount);
        int SetMeasureDictLPTSItem(int MeasureDictID, int ItemIndex, double NewValue);
        int SetMeasureDictPDU(int MeasureDictID, int LinearUnit, int AreaUnit, int AngularUnit);
        int SetMeasurementUnits(int MeasurementUnits);
        int SetMetafileMode(int Mode);
        int SetNeedAppearances(int NewValue);
        /// <summary>
        /// Replaces an object by number with raw bytes. Valid numbers run up to GetMaxObjectNumber,
        /// and CreateNewObject supplies a fresh one. SetObjectAsStreamFromString stores the bytes
        /// as a stream instead.
        /// </summary>
        int SetObjectFromString(int ObjectNumber, byte[] Source);
        int SetOpenActionDestination(int OpenPage, int Zoom);
        int SetOpenActionDestinationFull(int OpenPage, int Zoom, int DestType, double Left, double Top, double Right, double Bottom);
        int SetOpenActionJavaScript(string JavaScript);
        int SetOpenActionMenu(string MenuItem);
        int SetOptionalContentConfigLocked(int OptionalContentConfigID, int OptionalContentGroupID, int NewLocked);
        int SetOptionalContentConfigState(int OptionalContentConfigID, int OptionalContentGroupID, int NewState);
        int SetOptionalContentGroupName(int OptionalContentGroupID, string NewGroupName);
        int SetOptionalContentGroupPrintable(int OptionalContentGroupID, int Printable);
        int SetOptionalContentGroupVisible(int OptionalContentGroupID, int Visible);
        int SetOrigin(int Origin);
        int SetOutlineColor(int OutlineID, double Red, double Green, double Blue);
        int SetOutlineDestination(int OutlineID, int DestPage, double DestPosition);
        int SetOutlineDestinationFull(int OutlineID, int DestPage, int Zoom, int DestType, double Left, double Top, double Right, double Bottom);
        int SetOutlineDestinationZoom(int OutlineID, int DestPage, double DestPosition, int Zoom);
        int SetOutlineJavaScript(int OutlineID, string JavaScript);
        int SetObjectAsStreamFromString(int ObjectNumber, byte[] Source, int Options);
        int SetOutlineNamedDestination(int OutlineID, string DestName);
        int SetOutlineOpenFile(int OutlineID, string FileName);
        int SetOutlineRemoteDestination(int OutlineID, string FileName, int OpenPage, int Zoom, int DestType, double PntLeft, double PntTop, double PntRight, double PntBottom, int NewWindow);
        int SetOutlineStyle(int OutlineID, int SetItalic, int SetBold);
        int SetPDFiumRenderFlags(int NewRenderFlags);
        int SetOutlineTitle(int OutlineID, string NewTitle);
        int SetOutlineWebLink(int OutlineID, string Link);
        int SetOverprint(int StrokingOverprint, int OtherOverprint, int OverprintMode);
        int SetPageActionMenu(string MenuItem);
        /// <summary>
        /// BoxType chooses which page box to set, and the box is given as Left, Top, Width and
        /// Height. GetPageBox reads one Dimension per call, HasPageBox tests for the box and
        /// RemovePageBox deletes it.
        /// </summary>
        int SetPageBox(int BoxType, double Left, double Top, double Width, double Height);
        int SetPDFiumFileName(string FileName);
        int SetPageContentFromString(byte[] Source);
        int SetPageDimensions(double NewPageWidth, double NewPageHeight);
        int SetPageLayout(int NewPageLayout);
        int SetPageMode(int NewPageMode);
        int SetPageSize(string PaperName);
        int SetPageThumbnail();
        int SetPageMetadata(string XMP);
        int SetPageTransparencyGroup(int CS, int Isolate, int Knockout);
        int SetPageUserUnit(double UserUnit);
        int SetPDFAMode(int NewMode);
        int SetPNGTransparencyColor(int RedByte, int GreenByte, int BlueByte);
        int SetPrecision(int NewPrecision);
        int SetPrinterDevModeFromString(byte[] Source);
        /// <summary>
        /// Limits rendering to a rectangle in the same Left, Top, Width, Height form used
        /// elsewhere. DASetRenderArea takes the same four values for DA rendering.
        /// </summary>
        int SetRenderArea(double Left, double Top, double Width, double Height);
        int SetRenderCropType(int NewCropType);
        int SetRenderDCErasePage(int NewErasePage);
        int SetRenderDCOffset(int NewOffsetX, int NewOffsetY);
        int SetRenderOptions(int OptionID, int NewValue);
        int SetRenderScale(double NewScale);
        int SetScale(double NewScale);
        int SetSignProcessFieldLocked(int SignProcessID, int LockFieldAfterSign);
        int SetSignProcessCertFromStore(int SignProcessID, string CertHash, int Options);
        int SetSignProcessAppearanceFromString(int SignProcessID, string LayerName, byte[] Source);
        int SetSignProcessImageLayer(int SignProcessID, string LayerName);
        int SetSignProcessFieldMetadata(int SignProcessID, string XMP);
        int SetSignProcessCustomDict(int SignProcessID, string Key, string NewValue, int StorageType);
        int SetSignProcessCustomSubFilter(int SignProcessID, string SubFilterStr);
        int SetSignProcessField(int SignProcessID, string SignatureFieldName);
        int SetSignProcessOpenSSLFileName(int SignProcessID, string FileName);
        int SetSignProcessOptions(int SignProcessID, int OptionID, int OptionValue);
        int SetSignProcessFieldBounds(int SignProcessID, double Left, double Top, double Width, double Height);
        int SetSignProcessFieldImageFromFile(int SignProcessID, string ImageFileName, int Options);
        int SetSignProcessFieldImageFromString(int SignProcessID, byte[] Source, int Options);
        int SetSignProcessFieldPage(int SignProcessID, int SignaturePage);
        int SetSignProcessInfo(int SignProcessID, string Reason, string Location, string ContactInfo);
        int SetSignProcessKeyset(int SignProcessID, int KeysetID);
        /// <summary>
        /// SignatureLength is an int byte count. GetSignProcessByteRange reads the resulting byte
        /// range one ArrayPosition at a time.
        /// </summary>
        int SetSignProcessPassthrough(int SignProcessID, int SignatureLength);
        int SetSignProcessPFXFromFile(int SignProcessID, string PFXFileName, string PFXPassword);
        int SetSignProcessPFXFromString(int SignProcessID, byte[] Source, string PFXPassword);
        int SetSignProcessSubFilter(int SignProcessID, int SubFilter);
        int SetSignProcessTimestampURL(int SignProcessID, string TimestampURL, int Options);
        int SetTableBorderColor(int TableID, int BorderIndex, double Red, double Green, double Blue);
        int SetTableBorderColorCMYK(int TableID, int BorderIndex, double C, double M, double Y, double K);
        int SetTableBorderWidth(int TableID, int BorderIndex, double NewWidth);
        /// <summary>
        /// Applies to the rectangular block of cells from FirstRow and FirstColumn through LastRow
        /// and LastColumn. Setting both corners to the same cell styles that one cell, and the
        /// other SetTableCell* members take the same corners.
        /// </summary>
        int SetTableCellAlignment(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, int NewCellAlignment);
        int SetTableCellBackgroundColor(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, double Red, double Green, double Blue);
        int SetTableCellBackgroundColorCMYK(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, double C, double M, double Y, double K);
        int SetTableCellBorderColor(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, int BorderIndex, double Red, double Green, double Blue);
        int SetTableCellBorderColorCMYK(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, int BorderIndex, double C, double M, double Y, double K);
        int SetTableCellBorderWidth(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, int BorderIndex, double NewWidth);
        int SetTableCellContent(int TableID, int RowNumber, int ColumnNumber, string HTMLText);
        int SetTableCellPadding(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, int BorderIndex, double NewPadding);
        int SetTableCellTextColor(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, double Red, double Green, double Blue);
        int SetTableCellTextColorCMYK(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, double C, double M, double Y, double K);
        int SetTableCellTextSize(int TableID, int FirstRow, int FirstColumn, int LastRow, int LastColumn, double NewTextSize);
        int SetTableColumnWidth(int TableID, int FirstColumn, int LastColumn, double NewWidth);
        int SetTableRowHeight(int TableID, int FirstRow, int LastRow, double NewHeight);
        int SetTableThinBorders(int TableID, int ThinBorders, double Red, double Green, double Blue);
        int SetTableThinBordersCMYK(int TableID, int ThinBorders, double C, double M, double Y, double K);
        int SetTabOrderMode(string Mode);
        int SetTempFile(string FileName);
        int SetTempPath(string NewPath);
        int SetTextAlign(int TextAlign);
        /// <summary>
        /// The SetText* members set text state only. DrawText, DrawTextBox, DrawWrappedText and the
        /// other text members read that state when they are called, so settings have to be in place
        /// before drawing and stay in force afterwards.
        /// </summary>
        int SetTextCharSpacing(double CharSpacing);
        int SetTextColor(double Red, double Green, double Blue);
        int SetTextColorCMYK(double C, double M, double Y, double K);
        int SetTextColorSep(string ColorName, double Tint);
        int SetTextExtractionArea(double Left, double Top, double Width, double Height);
        int SetTextExtractionOptions(int OptionID, int NewValue);
        int SetTextExtractionScaling(int Options, double Horizontal, double Vertical);
        int SetTextExtractionWordGap(double NewWordGap);
        int SetTextHighlight(int Highlight);
        int SetTextHighlightColor(double Red, double Green, double Blue);
        int SetTextHighlightColorCMYK(double C, double M, double Y, double K);
        int SetTextHighlightColorSep(string ColorName, double Tint);
        int SetTextMode(int TextMode);
        int SetTextRise(double Rise);
        int SetTextScaling(double ScalePercentage);
        int SetTextShader(string ShaderName);
        int SetTextSize(double TextSize);
        int SetTextSpacing(double Spacing);
        int SetTextUnderline(int Underline);
        int SetTextUnderlineColor(double Red, double Green, double Blue);
        int SetTextUnderlineColorCMYK(double C, double M, double Y, double K);
        int SetTextUnderlineColorSep(string ColorName, double Tint);
        int SetTextUnderlineCustomDash(string DashPattern, double DashPhase);
        int SetTextUnderlineDash(double DashOn, double DashOff);
        int SetTextUnderlineDistance(double UnderlineDistance);
        int SetTextUnderlineWidth(double UnderlineWidth);
        int SetTextWordSpacing(double WordSpacing);
        int SetTransparency(int Transparency);
        int SetupCustomPrinter(string CustomPrinterName, int Setting, int NewValue);
        int SetViewerPreferences(int Option, int NewValue);
        int SetXFAFormFieldAccess(string XFAFieldName, int NewAccess);
        int SetXFAFormFieldBorderColor(string XFAFieldName, double Red, double Green, double Blue);
        int SetXFAFormFieldBorderPresence(string XFAFieldName, int NewPresence);
        int SetXFAFormFieldBorderWidth(string XFAFieldName, double BorderWidth);
        int SetXFAFormFieldValue(string XFAFieldName, string NewValue);
        int SetXFAFromString(byte[] Source, int Options);
        int SetUpdateMode(int NewUpdateMode);
        /// <summary>
        /// Performs a whole signing in one call, taking input, output and PFX by file name. The
        /// NewSignProcessFromFile workflow is the route to any option this signature does not
        /// expose.
        /// </summary>
        int SignFile(string InputFileName, string OpenPassword, string SignatureFieldName, string OutputFileName, string PFXFileName, string PFXPassword, string Reason, string Location, string ContactInfo);
        int SplitPageText(int Options);
        /// <summary>
        /// Sets the current point that the Add*ToPath members continue from. Each new path begins
        /// with this call.
        /// </summary>
        int StartPath(double StartX, double StartY);
        int StoreCustomDataFromFile(string Key, string FileName, int Location, int Options);
        /// <summary>
        /// Stores bytes under Key at a Location. RetrieveCustomDataToString and
        /// RetrieveCustomDataToFile read them back and take the same Key and Location, so both
        /// values must match.
        /// </summary>
        int StoreCustomDataFromString(string Key, byte[] NewValue, int Location, int Options);
        int StringResultLength();
        int TestTempPath();
        int TransformFile(string InputFileName, string Password, string OutputFileName, int TransformType, int Options);
        int Unlocked();
        /// <summary>
        /// Takes a license key string. Unlocked reports the resulting state as an int, and
        /// LicenseInfo returns descriptive text.
        /// </summary>
        int UnlockKey(string LicenseKey);
        int UpdateAndFlattenFormField(int Index);
        int UpdateAppearanceStream(int Index);
        /// <summary>
        /// Widens the selected subsetted font with SubsetChars. It takes no FontID, so SelectFont
        /// must point at that font first.
        /// </summary>
        int UpdateTrueTypeSubsettedFont(string SubsetChars);
        int UseKerning(int Kern);
        int UseUnsafeContentStreams(int SafetyLevel);
    }
}
