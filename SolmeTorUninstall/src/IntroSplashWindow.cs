/*
 * Plays a short borderless, topmost intro: a sparkle sweeps along an arched path across a two-word
 * wordmark whose letters fly in one by one, trailed by a glowing wake, lens-flare glints and a
 * burst of firework motes, then the whole scene lifts, fades and the window closes. The
 * constructor measures the text and builds every visual up front, hidden until the frame handler
 * shows it. Loaded and Closed start and stop a handler on CompositionTarget.Rendering. That
 * handler derives every position, size and opacity from the stopwatch's elapsed seconds alone, so
 * a dropped frame skips ahead instead of slowing the show. The one flag kept between frames makes
 * sure the caller's callback runs only once, at 2.08 s, while the window fades out over the next
 * 0.46 s.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace SelnoLio {
internal sealed class IntroSplashWindow:Window{
/// <summary>
/// Times are in seconds. Each glyph animates for GlyphDurS after its own start, and the comet sweep
/// runs from SweepStartS to SweepStartS+SweepDurS, that is from 0.5 s to 1.54 s.
/// </summary>
const double WinW=680,WinH=320,GlyphDurS=0.62,SweepStartS=0.5,SweepDurS=1.04;
readonly ThemePalette _palette;
readonly Action _onStartCrossfade;
readonly Grid _rootGrid;
readonly ScaleTransform _rootScale;
readonly TranslateTransform _rootTrans;
readonly Ellipse _haloEllipse;
readonly Canvas _fxCanvas;
readonly StackPanel _shimmerWordmark;
readonly List<GlyphSlot> _glyphs=new List<GlyphSlot>();
readonly List<WakeSegment> _wakeSegs=new List<WakeSegment>();
readonly List<FireworkMote> _motes=new List<FireworkMote>();
/// <summary>
/// Frozen radial sprites, each shared by many ellipses.
/// </summary>
readonly Brush _warmBrush,_coolBrush,_ringBrush;
readonly Ellipse _jewelAura;
readonly System.Windows.Shapes.Path _jewelPath;
readonly ScaleTransform _jewelScale;
readonly RotateTransform _jewelRotate;
readonly TranslateTransform _jewelTranslate;
readonly OpticalFlareGroup _mainFlare,_facet1,_facet2,_facet3;
/// <summary>
/// Started on Loaded, so the timeline begins when the window is shown rather than when it is built.
/// </summary>
readonly System.Diagnostics.Stopwatch _clock=new System.Diagnostics.Stopwatch();
/// <summary>
/// Layout values set once in the constructor: the comet's start and end points, the word widths,
/// the second word's x offset, and the top-left corner of the centred text block.
/// </summary>
double _startSx,_startSy,_finalSx,_finalSy,_heyW,_daniX,_daniW,_wordLeft,_wordTop;
/// <summary>
/// Frames keep arriving after 2.08 s until Close, so this flag keeps the crossfade callback to one
/// call.
/// </summary>
bool _crossfadeFired;
/// <summary>
/// Evaluates a cubic-bezier easing with endpoints (0,0) and (1,1). Newton-Raphson, seeded at u=x
/// and capped at five steps, solves the x polynomial for the curve parameter u. It stops early when
/// the error is under 1e-4 or the slope nearly vanishes, then returns y(u). For EaseSweep(0.5) the
/// seed u=0.5 gives x=0.3725 with slope 0.495, so the first step moves u to about 0.758.
/// </summary>
static double CubicBezierAt(double x,double x1,double y1,double x2,double y2){
// Inputs outside 0..1 saturate, so callers may pass unclamped progress.
if(x<=0)return 0;if(x>=1)return 1;
double cx=3*x1,bx=3*(x2-x1)-cx,ax=1-cx-bx,cy=3*y1,by=3*(y2-y1)-cy,ay=1-cy-by,u=x;
for(int i=0;i<5;i++){double curveX=((ax*u+bx)*u+cx)*u,diff=curveX-x;if(Math.Abs(diff)<0.0001)break;
double slope=(3*ax*u+2*bx)*u+cx;if(Math.Abs(slope)<1E-06)break;
u=u-diff/slope;}
// A Newton step is not bounded, so u is clamped into the 0..1 parameter range before y is
// evaluated.
u=ThemeHelper.Clamp01(u);return ((ay*u+by)*u+cy)*u;}
static double EaseSweep(double x){return CubicBezierAt(x,0.5,0,0.16,1);}
static double EaseGlyph(double x){return CubicBezierAt(x,0.46,0,0.16,1);}
static double EaseVeil(double x){return CubicBezierAt(x,0.42,0,0.2,1);}
static double EaseFlight(double x){return CubicBezierAt(x,0.56,0,0.14,1);}
/// <summary>
/// Envelope for one glint over normalized time p=(t-start)/duration. It is zero outside the open
/// interval 0..1, rises by smoothstep over the first 30%, then decays as (1-(p-0.3)/0.7)^2.1. At
/// p=0.15 it gives 0.5; at p=0.65 it gives 0.5^2.1, about 0.23.
/// </summary>
static double OpticalGlintEnv(double rawP){
if(rawP<=0||rawP>=1)return 0;
if(rawP<0.3){double head=rawP/0.3;return head*head*(3-2*head);}
double tail=ThemeHelper.Clamp01(1-(rawP-0.3)/0.7);return Math.Pow(tail,2.1);}
/// <summary>
/// Builds a frozen radial sprite for "cool", "ring" or any other string, which gets the warm stops.
/// Dark and light palettes have separate stop sets. Every gradient ends fully transparent at its
/// rim, and both ring variants stay transparent out to 0.56 of the radius, leaving a hollow band.
/// </summary>
static RadialGradientBrush MakeSpriteBrush(string mode,bool dark){
var b=new RadialGradientBrush();b.GradientStops=new GradientStopCollection();
if(!dark){
if(mode=="cool"){
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xEB,29,78,216),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x8F,99,102,241),0.2));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x38,109,40,217),0.5));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,255,255,255),1));}
else if(mode=="ring"){
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,249,115,22),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,249,115,22),0.56));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x70,249,115,22),0.74));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x4D,225,29,72),0.88));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,225,29,72),1));}
else{
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xF2,249,115,22),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x9E,249,115,22),0.18));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x42,225,29,72),0.45));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x14,29,78,216),0.75));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,255,255,255),1));}
}else{
if(mode=="cool"){
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xFF,255,255,255),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xB8,253,232,212),0.17));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x47,244,162,196),0.48));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,0,0,0),1));}
else if(mode=="ring"){
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,0,0,0),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,255,220,185),0.56));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x6B,254,215,170),0.74));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x47,240,158,198),0.88));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,240,158,198),1));}
else{
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xFF,255,253,249),0));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0xC7,254,224,186),0.15));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x57,251,158,96),0.4));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0x14,236,120,162),0.72));
b.GradientStops.Add(new GradientStop(Color.FromArgb(0,0,0,0),1));}
}
b.Freeze();return b;}
/// <summary>
/// Builds one flare as a 2x2 canvas that is rotated by Tilt and then moved by Pos. Inside it are
/// unit 2x2 ellipses that UpdateFlareGroup resizes or stretches: an optional ring, a bloom,
/// horizontal, vertical and two diagonal rays, and a core added last so it draws on top. The method
/// adds the root to _fxCanvas, so it must run after that canvas and _ringBrush exist.
/// </summary>
OpticalFlareGroup CreateFlareGroup(Brush modeBrush,bool withRing){
var fg=new OpticalFlareGroup();fg.Pos=new TranslateTransform(0,0);fg.Tilt=new RotateTransform(0);
var g=new TransformGroup();g.Children.Add(fg.Tilt);g.Children.Add(fg.Pos);
fg.Root=new Canvas{Width=2,Height=2,IsHitTestVisible=false,RenderTransform=g,Opacity=0};
if(withRing){fg.Ring=new Ellipse{Width=2,Height=2,Fill=_ringBrush,Opacity=0};fg.Root.Children.Add(fg.Ring);}
fg.Bloom=new Ellipse{Width=2,Height=2,Fill=modeBrush,Opacity=0};fg.Root.Children.Add(fg.Bloom);
fg.HScale=new ScaleTransform(1,1);fg.HRay=new Ellipse{Width=2,Height=2,Fill=modeBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=fg.HScale,Opacity=0};fg.Root.Children.Add(fg.HRay);
fg.VScale=new ScaleTransform(1,1);fg.VRay=new Ellipse{Width=2,Height=2,Fill=modeBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=fg.VScale,Opacity=0};fg.Root.Children.Add(fg.VRay);
// The scale comes before the 45 degree rotation in the group, so the ray is stretched along x
// first and then turned into a diagonal.
fg.D1Scale=new ScaleTransform(1,1);var d1=new TransformGroup();d1.Children.Add(fg.D1Scale);d1.Children.Add(new RotateTransform(45));
fg.D1Ray=new Ellipse{Width=2,Height=2,Fill=modeBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=d1,Opacity=0};fg.Root.Children.Add(fg.D1Ray);
fg.D2Scale=new ScaleTransform(1,1);var d2=new TransformGroup();d2.Children.Add(fg.D2Scale);d2.Children.Add(new RotateTransform(-45));
fg.D2Ray=new Ellipse{Width=2,Height=2,Fill=modeBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=d2,Opacity=0};fg.Root.Children.Add(fg.D2Ray);
fg.Core=new Ellipse{Width=2,Height=2,Fill=modeBrush,Opacity=0};fg.Root.Children.Add(fg.Core);
_fxCanvas.Children.Add(fg.Root);return fg;}
/// <summary>
/// Lays out one flare for the current frame. Radii are pixels from the flare centre, and intensity
/// sets every part's opacity, which light palettes damp to 78%. A ringProgress outside 0.02..0.98
/// hides the ring; callers pass -1 for that.
/// </summary>
static void UpdateFlareGroup(OpticalFlareGroup fg,double cx,double cy,double horizR,double vertR,double bloomR,double intensity,double tiltDeg,bool dark,double ringProgress){
double i=ThemeHelper.Clamp01(intensity);
// A flare that is nearly invisible or collapsed hides its whole root and skips the layout work.
if(i<=0.01||horizR<=0.5){fg.Root.Opacity=0;return;}
double modeMul=dark?1:0.78;
fg.Root.Opacity=1;fg.Pos.X=cx;fg.Pos.Y=cy;fg.Tilt.Angle=tiltDeg;
if(fg.Ring!=null){if(ringProgress>=0.02&&ringProgress<=0.98){
// The ring fades in and out as a half sine of its progress, while its radius grows from 0.65 to
// 1.5 times bloomR.
double env=Math.Sin(ringProgress*Math.PI)*i;
double rr=bloomR*(0.65+0.85*EaseSweep(ringProgress));
fg.Ring.Width=rr*2;fg.Ring.Height=rr*2;Canvas.SetLeft(fg.Ring,-rr);Canvas.SetTop(fg.Ring,-rr);
fg.Ring.Opacity=ThemeHelper.Clamp01(0.84*env*modeMul);
}else fg.Ring.Opacity=0;}
if(bloomR>0.5){
fg.Bloom.Width=bloomR*2;fg.Bloom.Height=bloomR*2;
Canvas.SetLeft(fg.Bloom,-bloomR);Canvas.SetTop(fg.Bloom,-bloomR);
fg.Bloom.Opacity=ThemeHelper.Clamp01(0.64*i*modeMul);
}else fg.Bloom.Opacity=0;
// Each ray is the 2x2 ellipse centred on the origin by the (-1,-1) offset and scaled about its own
// centre, so ScaleX=horizR gives a half-length of horizR. Thickness is 8.5% of that length, never
// below 1.6.
double hThick=Math.Max(1.6,horizR*0.085);
Canvas.SetLeft(fg.HRay,-1);Canvas.SetTop(fg.HRay,-1);fg.HScale.ScaleX=horizR;fg.HScale.ScaleY=hThick;
fg.HRay.Opacity=ThemeHelper.Clamp01(0.92*i*modeMul);
double vThick;
if(vertR>0.5){
vThick=Math.Max(1.5,vertR*0.088);
Canvas.SetLeft(fg.VRay,-1);Canvas.SetTop(fg.VRay,-1);fg.VScale.ScaleX=vThick;fg.VScale.ScaleY=vertR;
fg.VRay.Opacity=ThemeHelper.Clamp01(0.8*i*modeMul);
}else fg.VRay.Opacity=0;
// The diagonal rays are 46% of the horizontal reach and are hidden when that is 1.5 px or less.
double dLen=horizR*0.46,dThick;
if(dLen>1.5){
dThick=Math.Max(1.2,dLen*0.085);
Canvas.SetLeft(fg.D1Ray,-1);Canvas.SetTop(fg.D1Ray,-1);fg.D1Scale.ScaleX=dLen;fg.D1Scale.ScaleY=dThick;fg.D1Ray.Opacity=ThemeHelper.Clamp01(0.5*i*modeMul);
Canvas.SetLeft(fg.D2Ray,-1);Canvas.SetTop(fg.D2Ray,-1);fg.D2Scale.ScaleX=dLen;fg.D2Scale.ScaleY=dThick;fg.D2Ray.Opacity=ThemeHelper.Clamp01(0.5*i*modeMul);
}else{fg.D1Ray.Opacity=0;fg.D2Ray.Opacity=0;}
// The core radius is 30% of the bloom radius, held between 2.6 and 8.5. For example, bloomR 27
// gives 8.1, and bloomR 6.5 gives 2.6.
double coreR=Math.Max(2.6,Math.Min(8.5,bloomR*0.3));
fg.Core.Width=coreR*2;fg.Core.Height=coreR*2;Canvas.SetLeft(fg.Core,-coreR);Canvas.SetTop(fg.Core,-coreR);
fg.Core.Opacity=ThemeHelper.Clamp01(i*modeMul);}
/// <summary>
/// Blends each ARGB channel linearly with t clamped; the cast to byte truncates the result.
/// </summary>
static Color LerpColor(Color a,Color b,double t){double u=ThemeHelper.Clamp01(t);
return Color.FromArgb((byte)(a.A+(b.A-a.A)*u),(byte)(a.R+(b.R-a.R)*u),(byte)(a.G+(b.G-a.G)*u),(byte)(a.B+(b.B-a.B)*u));}
/// <summary>
/// Samples the second word's three-stop gradient at fraction u of its width, with the middle stop
/// at 0.52. For example, u=0.76 lands halfway between the middle and last stops.
/// </summary>
Color SampleDaniColor(double u){
if(u<=0.52)return LerpColor(_palette.DaniStop0,_palette.DaniStop1,u/0.52);
return LerpColor(_palette.DaniStop1,_palette.DaniStop2,(u-0.52)/0.48);}
/// <summary>
/// Builds the whole scene once, and insertion order sets the z-order. The halo sits behind the
/// effects canvas. Inside that canvas come, in order, the glyphs, shimmer overlay, wake, motes,
/// jewel aura, jewel, the three facets and finally the main flare.
/// </summary>
public IntroSplashWindow(ThemePalette palette,Action onStartCrossfade){
_palette=palette;_onStartCrossfade=onStartCrossfade;
WindowStyle=WindowStyle.None;AllowsTransparency=true;Background=Brushes.Transparent;Topmost=true;ShowInTaskbar=false;ResizeMode=ResizeMode.NoResize;WindowStartupLocation=WindowStartupLocation.CenterScreen;Width=WinW;Height=WinH;
_warmBrush=MakeSpriteBrush("warm",_palette.IsDark);_coolBrush=MakeSpriteBrush("cool",_palette.IsDark);_ringBrush=MakeSpriteBrush("ring",_palette.IsDark);
_rootScale=new ScaleTransform(1,1);_rootTrans=new TranslateTransform(0,0);
var rootGroup=new TransformGroup();rootGroup.Children.Add(_rootScale);rootGroup.Children.Add(_rootTrans);
_rootGrid=new Grid{Width=WinW,Height=WinH,Background=Brushes.Transparent,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=rootGroup};
_haloEllipse=new Ellipse{Width=540,Height=240,HorizontalAlignment=System.Windows.HorizontalAlignment.Center,VerticalAlignment=System.Windows.VerticalAlignment.Center,Opacity=0,IsHitTestVisible=false,Fill=_warmBrush};
_rootGrid.Children.Add(_haloEllipse);
_fxCanvas=new Canvas{Width=WinW,Height=WinH,IsHitTestVisible=false,Background=Brushes.Transparent};
const double fontSize=52;
var mutedTypeface=new Typeface(new FontFamily("Segoe UI"),FontStyles.Normal,FontWeights.Light,FontStretches.Normal);
var boldTypeface=new Typeface(new FontFamily("Segoe UI"),FontStyles.Normal,FontWeights.SemiBold,FontStretches.Normal);
var culture=System.Globalization.CultureInfo.InvariantCulture;
var heyFt=new FormattedText("Hey",culture,System.Windows.FlowDirection.LeftToRight,mutedTypeface,fontSize,Brushes.Black);
var daniFt=new FormattedText("Dani",culture,System.Windows.FlowDirection.LeftToRight,boldTypeface,fontSize,Brushes.Black);
// Widths include trailing whitespace so they line up with the per-prefix measurements below.
_heyW=heyFt.WidthIncludingTrailingWhitespace;_daniW=daniFt.WidthIncludingTrailingWhitespace;
const double gapPx=11;_daniX=_heyW+gapPx;
// The text block counts 32 px beyond the second word, so after centring, the words sit 16 px left
// of the window's centre.
double fullTextWidth=_daniX+_daniW+32;
double lineHeight=daniFt.Height;
_wordLeft=(WinW-fullTextWidth)*0.5;_wordTop=(WinH-lineHeight)*0.5;
var characterList=new[]{"H","e","y","D","a","n","i"};
var isBoldGlyph=new[]{false,false,false,true,true,true,true};
// Letters start 65 to 90 ms apart; the longest gap, 90 ms, falls between the two words.
var startTimes=new[]{0.63,0.71,0.79,0.88,0.955,1.025,1.09};
var glyphLeft=new double[7];var glyphAdvance=new double[7];
// A glyph's left offset is the width of the prefix before it, and its advance width is at least
// 14. Measuring whole prefixes keeps kerning between letters.
for(int i=0;i<3;i++){
double a=i==0?0:new FormattedText("Hey".Substring(0,i),culture,System.Windows.FlowDirection.LeftToRight,mutedTypeface,fontSize,Brushes.Black).WidthIncludingTrailingWhitespace;
double b=new FormattedText("Hey".Substring(0,i+1),culture,System.Windows.FlowDirection.LeftToRight,mutedTypeface,fontSize,Brushes.Black).WidthIncludingTrailingWhitespace;
glyphLeft[i]=a;glyphAdvance[i]=Math.Max(14,b-a);}
for(int i=0;i<4;i++){
double a=i==0?0:new FormattedText("Dani".Substring(0,i),culture,System.Windows.FlowDirection.LeftToRight,boldTypeface,fontSize,Brushes.Black).WidthIncludingTrailingWhitespace;
double b=new FormattedText("Dani".Substring(0,i+1),culture,System.Windows.FlowDirection.LeftToRight,boldTypeface,fontSize,Brushes.Black).WidthIncludingTrailingWhitespace;
glyphLeft[3+i]=_daniX+a;glyphAdvance[3+i]=Math.Max(14,b-a);}
var heySolid=new SolidColorBrush(_palette.WordmarkHey);heySolid.Freeze();
for(int i=0;i<7;i++){
bool bold=isBoldGlyph[i];
var ft=new FormattedText(characterList[i],culture,System.Windows.FlowDirection.LeftToRight,bold?boldTypeface:mutedTypeface,fontSize,Brushes.Black);
var geom=ft.BuildGeometry(new System.Windows.Point(0,0));
if(geom!=null&&geom.CanFreeze)geom.Freeze();
Brush fill=heySolid;
if(bold){
// Each bold letter gets a horizontal gradient covering only its own slice of the word, lu0..lu1 as
// fractions of the word width. Placed side by side, the letters form one continuous gradient.
// Max(1,...) keeps a zero width from dividing by zero.
double lu0=Math.Max(0,(glyphLeft[i]-_daniX)/Math.Max(1,_daniW));
double lu1=Math.Min(1,(glyphLeft[i]-_daniX+glyphAdvance[i])/Math.Max(1,_daniW));
var lgd=new LinearGradientBrush();lgd.StartPoint=new System.Windows.Point(0,0);lgd.EndPoint=new System.Windows.Point(1,0);
lgd.GradientStops=new GradientStopCollection{
new GradientStop(SampleDaniColor(lu0),0),
new GradientStop(SampleDaniColor((lu0+lu1)*0.5),0.5),
new GradientStop(SampleDaniColor(lu1),1)};
lgd.Freeze();fill=lgd;}
// The scale pivot is the middle of the letter's advance, slightly below mid-height, so the pop
// grows around the letter's body.
double ox=glyphAdvance[i]*0.5,oy=lineHeight*0.54;
var glyphScale=new ScaleTransform(1,1,ox,oy);var glyphTrans=new TranslateTransform(0,0);
var gg=new TransformGroup();gg.Children.Add(glyphScale);gg.Children.Add(glyphTrans);
var visual=new System.Windows.Shapes.Path{Data=geom,Fill=fill,Opacity=0,IsHitTestVisible=false,RenderTransform=gg};
Canvas.SetLeft(visual,_wordLeft+glyphLeft[i]);Canvas.SetTop(visual,_wordTop);
_fxCanvas.Children.Add(visual);
_glyphs.Add(new GlyphSlot{Visual=visual,HomeX=_wordLeft+glyphLeft[i],HomeY=_wordTop,CenterOffsetX=ox,CenterOffsetY=oy,StartS=startTimes[i],Scale=glyphScale,Trans=glyphTrans});}
// A white copy of both words, using the same font settings, gap and origin as the glyphs. It is
// shown only while the shimmer mask slides across it.
_shimmerWordmark=new StackPanel{Orientation=System.Windows.Controls.Orientation.Horizontal,VerticalAlignment=System.Windows.VerticalAlignment.Top,HorizontalAlignment=System.Windows.HorizontalAlignment.Left,IsHitTestVisible=false,Opacity=0};
_shimmerWordmark.Children.Add(new System.Windows.Controls.TextBlock{Text="Hey",FontFamily=new FontFamily("Segoe UI"),FontSize=fontSize,FontWeight=FontWeights.Light,Foreground=Brushes.White,Margin=new System.Windows.Thickness(0,0,gapPx,0)});
_shimmerWordmark.Children.Add(new System.Windows.Controls.TextBlock{Text="Dani",FontFamily=new FontFamily("Segoe UI"),FontSize=fontSize,FontWeight=FontWeights.SemiBold,Foreground=Brushes.White});
Canvas.SetLeft(_shimmerWordmark,_wordLeft);Canvas.SetTop(_shimmerWordmark,_wordTop);
_fxCanvas.Children.Add(_shimmerWordmark);
// The comet starts 10 px left of the text, two thirds of the way down the line. It ends 17.5 px
// past the second word's right edge, near the top of the line, so it climbs as it crosses.
_startSx=_wordLeft-10;_startSy=_wordTop+lineHeight*0.66;
_finalSx=_wordLeft+_daniX+_daniW+17.5;_finalSy=_wordTop+lineHeight*0.24;
// Each of the 36 wake segments is an outer glow plus a thinner core. Segments with index above 16,
// the newer part of the trail, use the cool sprite for their outer glow.
for(int i=0;i<36;i++){
var sj=new ScaleTransform(1,1);var rj=new System.Windows.Media.RotateTransform(0);var tj=new TranslateTransform(0,0);
var tgj=new TransformGroup();tgj.Children.Add(sj);tgj.Children.Add(rj);tgj.Children.Add(tj);
var wake=new Ellipse{Width=2,Height=2,Fill=i>16?_coolBrush:_warmBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=tgj,Opacity=0};
Canvas.SetLeft(wake,-1);Canvas.SetTop(wake,-1);_fxCanvas.Children.Add(wake);
var coreScale=new ScaleTransform(1,1);var coreRot=new System.Windows.Media.RotateTransform(0);var coreTrans=new TranslateTransform(0,0);
var tgCore=new TransformGroup();tgCore.Children.Add(coreScale);tgCore.Children.Add(coreRot);tgCore.Children.Add(coreTrans);
var wakeCore=new Ellipse{Width=2,Height=2,Fill=_warmBrush,RenderTransformOrigin=new System.Windows.Point(0.5,0.5),RenderTransform=tgCore,Opacity=0};
Canvas.SetLeft(wakeCore,-1);Canvas.SetTop(wakeCore,-1);_fxCanvas.Children.Add(wakeCore);
_wakeSegs.Add(new WakeSegment{Outer=wake,Core=wakeCore,OuterScale=sj,OuterRot=rj,OuterTrans=tj,CoreScale=coreScale,CoreRot=coreRot,CoreTrans=coreTrans});}
// The generator is unseeded, so the burst is laid out differently on every run.
var rnd=new Random();
for(int i=0;i<18;i++){
bool isStar=i<7;
double u1=rnd.NextDouble(),ang;
// With 55% chance a mote aims within -1.45..0.9 rad: the right half of the circle, from nearly
// straight up to down-right, since screen y grows downward. Otherwise it can take any direction.
if(u1<0.55){double arcU=rnd.NextDouble();ang=-1.45+arcU*2.35;}else ang=rnd.NextDouble()*Math.PI*2;
// Raising the random value to 1.4 biases reach toward the short end of its 14..72 px range.
double frac=Math.Pow(rnd.NextDouble(),1.4),reach=14+58*frac;
double spawn;
// There are three spawn waves: motes 0-3 between 1.46 and 1.55 s, 4-12 between 1.55 and 1.67 s,
// and 13-17 between 1.70 and 1.83 s.
if(i<4)spawn=1.46+rnd.NextDouble()*0.09;else if(i<13)spawn=1.55+rnd.NextDouble()*0.12;else spawn=1.7+rnd.NextDouble()*0.13;
double size=isStar?3.2+rnd.NextDouble()*3.6:2.8+rnd.NextDouble()*6.5;
bool cool=rnd.NextDouble()<0.42;
var dotBrush=cool?_coolBrush:_warmBrush;
// Each mote draws a lifetime of 0.34..0.82 s, a sideways curl of up to ±17 px, a vertical drift of
// -18..+10 px, a start jitter of up to ±5.5 px and a star spin of 120..350 degrees in either
// direction.
var mote=new FireworkMote
{Ang=ang,Reach=reach,SpawnS=spawn,LifeS=0.34+rnd.NextDouble()*0.48,
DragPow=1.85+rnd.NextDouble()*2.75,Curl=(rnd.NextDouble()-0.5)*34,
DriftY=-18+rnd.NextDouble()*28,JitX=(rnd.NextDouble()-0.5)*11,JitY=(rnd.NextDouble()-0.5)*11,
IsStar=isStar,Size=size,ScaleEnd=0.25+rnd.NextDouble()*0.55,FadePow=1.4+rnd.NextDouble()*1.35,
InitRot=rnd.NextDouble()*90,SpinDeg=(rnd.NextDouble()<0.5?1:-1)*(120+rnd.NextDouble()*230),
TwinkleRad=5.5+rnd.NextDouble()*9.5,TwinklePhase=rnd.NextDouble()*6.28,Cool=cool};
if(isStar){
// The halo's 4.4×Size width matches the 2.2×Size radius the frame handler gives it at full scale.
var halo=new Ellipse{Width=size*4.4,Height=size*4.4,Fill=dotBrush,Opacity=0};
_fxCanvas.Children.Add(halo);mote.HaloDot=halo;
Color starCol;
if(_palette.IsDark)starCol=cool?Color.FromRgb(255,214,232):Color.FromRgb(255,244,224);
else starCol=cool?Color.FromRgb(29,78,216):(i%2==0?Color.FromRgb(234,88,12):Color.FromRgb(225,29,72));
var starBrush=new SolidColorBrush(starCol);starBrush.Freeze();
mote.StarScale=new ScaleTransform(1,1);mote.StarRot=new System.Windows.Media.RotateTransform(mote.InitRot);mote.StarTrans=new TranslateTransform(0,0);
var tgStar=new TransformGroup();tgStar.Children.Add(mote.StarScale);tgStar.Children.Add(mote.StarRot);tgStar.Children.Add(mote.StarTrans);
mote.StarPath=new System.Windows.Shapes.Path{Data=BrandArtFactory.CreateSparkleGeometry(size),Fill=starBrush,Opacity=0,RenderTransform=tgStar};
_fxCanvas.Children.Add(mote.StarPath);
}else{var bokeh=new Ellipse{Width=size*2.2,Height=size*2.2,Fill=dotBrush,Opacity=0};_fxCanvas.Children.Add(bokeh);mote.BokehDot=bokeh;}
_motes.Add(mote);}
_jewelAura=new Ellipse{Width=52,Height=52,Opacity=0,Fill=_warmBrush};
_fxCanvas.Children.Add(_jewelAura);
// The jewel starts at zero scale on the comet start point, so it stays invisible until the frame
// handler grows it.
_jewelScale=new ScaleTransform(0,0);_jewelRotate=new RotateTransform(0);_jewelTranslate=new TranslateTransform(_startSx,_startSy);
var tgJewel=new TransformGroup();tgJewel.Children.Add(_jewelScale);tgJewel.Children.Add(_jewelRotate);tgJewel.Children.Add(_jewelTranslate);
_jewelPath=new System.Windows.Shapes.Path{Data=BrandArtFactory.CreateSparkleGeometry(11.2),Fill=BrandArtFactory.CreateSparkGradient(_palette),RenderTransform=tgJewel};
_fxCanvas.Children.Add(_jewelPath);
_facet1=CreateFlareGroup(_warmBrush,false);_facet2=CreateFlareGroup(_warmBrush,false);_facet3=CreateFlareGroup(_coolBrush,false);
_mainFlare=CreateFlareGroup(_warmBrush,true);
_rootGrid.Children.Add(_fxCanvas);
Content=_rootGrid;
// Rendering fires once per composed frame. Subscribing only on Loaded and unsubscribing on Closed
// stops the static event from keeping this window alive after it closes.
Loaded+=(s,e)=>{_clock.Start();CompositionTarget.Rendering+=OnRenderFrame;};
Closed+=(s,e)=>{CompositionTarget.Rendering-=OnRenderFrame;_clock.Stop();};}
/// <summary>
/// Adds an upward bulge to the straight comet path. It is zero at both ends and reaches -25 px
/// where s^0.86 is 0.5, about s=0.45; the value is negative because screen y grows downward.
/// </summary>
double StarArcY(double sT){return -25*Math.Sin(Math.Pow(ThemeHelper.Clamp01(sT),0.86)*Math.PI);}
/// <summary>
/// Gives the comet's position at any time. The wake uses it to sample where the comet was earlier;
/// OnRenderFrame applies the same formula to the current time.
/// </summary>
double CometPosX(double tSec){double sNorm=EaseSweep(ThemeHelper.Clamp01((tSec-SweepStartS)/SweepDurS));
return _startSx+(_finalSx-_startSx)*sNorm;}
double CometPosY(double tSec){double sNorm=EaseSweep(ThemeHelper.Clamp01((tSec-SweepStartS)/SweepDurS));
return _startSy+(_finalSy-_startSy)*sNorm+StarArcY(sNorm);}
/// <summary>
/// Runs once per frame, in this order: halo, root lift, glyph entries, wake, shimmer, facet glints,
/// motes, jewel and main flare, then the crossfade and close.
/// </summary>
void OnRenderFrame(object sender,EventArgs e){
double tSec=_clock.Elapsed.TotalSeconds;
bool dark=_palette.IsDark;
// The halo fades in over 0.52 s, swells to up to 1.25 times between 1.38 and 2.08 s, and fades out
// from 2.0 s over 0.52 s.
double haloIn=EaseVeil(ThemeHelper.Clamp01(tSec/0.52));
double breath=1+0.25*Math.Sin(ThemeHelper.Clamp01((tSec-1.38)/0.7)*Math.PI);
double haloOut=tSec>2?1-EaseVeil(ThemeHelper.Clamp01((tSec-2)/0.52)):1;
_haloEllipse.Opacity=ThemeHelper.Clamp01((dark?0.56:0.34)*haloIn*breath*haloOut);
double sRaw=ThemeHelper.Clamp01((tSec-SweepStartS)/SweepDurS);
double sNorm=EaseSweep(sRaw);
double cometX=_startSx+(_finalSx-_startSx)*sNorm;
double cometY=_startSy+(_finalSy-_startSy)*sNorm+StarArcY(sNorm);
// landFlash runs from 1.84 to 2.08 s and drives a 5.5 px bounce. flight runs from 1.98 to 2.56 s
// and lifts the whole scene 28 px while shrinking it to 86%.
double landFlash=ThemeHelper.Clamp01((tSec-1.84)/0.24),momentumP=ThemeHelper.Clamp01((tSec-1.98)/0.58),flight=EaseFlight(momentumP);
double wobble=5.5*Math.Sin(landFlash*Math.PI)*(1-flight);
_rootTrans.Y=wobble-flight*28;
double flightSc=1-flight*0.14;_rootScale.ScaleX=flightSc;_rootScale.ScaleY=flightSc;
for(int i=0;i<_glyphs.Count;i++){
var slot=_glyphs[i];
// For example, the first letter starts at 0.63 s. At t=0.8 s, rawU=0.17/0.62≈0.274 and
// fadeIn≈0.806, so its opacity is smoothstep(0.806)≈0.90 while it is still sliding in.
double rawU=(tSec-slot.StartS)/GlyphDurS;
if(rawU<=0.002){slot.Visual.Opacity=0;continue;}
if(rawU>=1){
// A finished glyph is set exactly to its rest state.
slot.Visual.Opacity=1;slot.Trans.X=0;slot.Trans.Y=0;slot.Scale.ScaleX=1;slot.Scale.ScaleY=1;continue;}
double u=ThemeHelper.Clamp01(rawU);
double movU=ThemeHelper.Clamp01(u/0.72);
double moveE=EaseGlyph(movU);
// Letters slide in from 22 px right of and 24 px below their home over the first 72% of their
// time.
slot.Trans.X=22*(1-moveE);slot.Trans.Y=24*(1-moveE);
// The scale pops up to 1.25 at 42% of the glyph time and eases back to 1 by the end.
double popU=0.42;double pop=u<=popU?EaseGlyph(u/popU):1-EaseGlyph((u-popU)/(1-popU));
double scale=1+0.25*pop;
slot.Scale.ScaleX=scale;slot.Scale.ScaleY=scale;
double fadeIn=Math.Min(1,u/0.34);double veil=fadeIn*fadeIn*(3-2*fadeIn);
slot.Visual.Opacity=veil;}
// Trail brightness fades out from 1.75 s over 0.34 s and reaches zero once flight reaches 0.25.
double comaBrighten=ThemeHelper.Clamp01(1-flight*4)*(1-EaseVeil(ThemeHelper.Clamp01((tSec-1.75)/0.34)));
double wakeTau=0.7;int wakeCount=_wakeSegs.Count;
for(int s=0;s<wakeCount;s++){
var w=_wakeSegs[s];
if(comaBrighten<=0.01||tSec<=SweepStartS+0.01){w.Outer.Opacity=0;w.Core.Opacity=0;continue;}
// Segment s covers a slice of the last 0.7 s of comet travel, with ages from (N-s)/N down to
// (N-s-1)/N of wakeTau, so the last segment is the newest. With N=36, each slice spans about 19
// ms.
double age1=(double)(wakeCount-s)/wakeCount,age0=(double)(wakeCount-s-1)/wakeCount;
double t1=tSec-age1*wakeTau,t0=tSec-age0*wakeTau;
// A slice lying wholly before the sweep start or after its end is hidden; a partly covered slice
// is clipped to the sweep interval.
if(t0<=SweepStartS||t1>=SweepStartS+SweepDurS){w.Outer.Opacity=0;w.Core.Opacity=0;continue;}
double tFrom=Math.Max(SweepStartS,t1),tTo=Math.Min(SweepStartS+SweepDurS,t0);
// Older points are raised by up to 3.2 px, bending the trail slightly above the comet's path.
double xFrom=CometPosX(tFrom),yFrom=CometPosY(tFrom)-3.2*age1;
double xTo=CometPosX(tTo),yTo=CometPosY(tTo)-3.2*age0;
double segDx=xTo-xFrom,segDy=yTo-yFrom,segLen=Math.Sqrt(segDx*segDx+segDy*segDy);
if(segLen<0.15){w.Outer.Opacity=0;w.Core.Opacity=0;continue;}
// Slices shorter than 3.8 px dim in proportion to their length, and older slices also dim by
// (1-age)^2.45.
double magFade=Math.Min(1,segLen/3.8);
double ageFade=Math.Pow(1-age1,2.45);
double envUnit=comaBrighten*magFade*ageFade;
if(envUnit<=0.006){w.Outer.Opacity=0;w.Core.Opacity=0;continue;}
double segAngDeg=Math.Atan2(segDy,segDx)*180/Math.PI;
double segCxc=(xFrom+xTo)*0.5,segCyc=(yFrom+yTo)*0.5;
double outerThick=14*(0.2+0.8*(1-age1));double outerLen=Math.Max(outerThick,segLen*1.55);
w.OuterScale.ScaleX=outerLen;w.OuterScale.ScaleY=outerThick;
w.OuterRot.Angle=segAngDeg;w.OuterTrans.X=segCxc;w.OuterTrans.Y=segCyc;
w.Outer.Opacity=ThemeHelper.Clamp01(0.32*envUnit*(dark?1:0.78));
double coreThick=5*(0.16+0.84*(1-age1));double coreLen=Math.Max(coreThick,segLen*1.45);
w.CoreScale.ScaleX=coreLen;w.CoreScale.ScaleY=coreThick;
w.CoreRot.Angle=segAngDeg;w.CoreTrans.X=segCxc;w.CoreTrans.Y=segCyc;
w.Core.Opacity=ThemeHelper.Clamp01(0.62*envUnit*(dark?1:0.78));}
// The shimmer runs from 1.48 to 1.98 s. The mask head moves from -0.25 to 1.25 across the white
// copy, and its alpha peaks at 215 mid-pass, scaled down as the lift begins. A new mask is built
// on every frame of the pass.
if(tSec>=SweepStartS+0.98&&tSec<=SweepStartS+1.48){
double shStart=SweepStartS+0.98,shEnd=SweepStartS+1.48;
double shimU=(tSec-shStart)/(shEnd-shStart);
double headX=-0.25+EaseSweep(shimU)*1.5;
byte alphaMask=(byte)(Math.Sin(shimU*Math.PI)*(1-flight)*215);
_shimmerWordmark.Opacity=1;
_shimmerWordmark.OpacityMask=BrandArtFactory.CreateShimmerMask(headX,0.17,alphaMask);
}else{_shimmerWordmark.Opacity=0;}
double flareAlive=ThemeHelper.Clamp01(1-flight*4);
// Facet glints start at 1.45, 1.56 and 1.66 s: over the end of the first word, the start of the
// second, and near its end. Their rays grow from 40% to full size with the envelope, and all are
// cut once flight passes 0.25.
double f1Env=OpticalGlintEnv((tSec-1.45)/0.39)*flareAlive;
UpdateFlareGroup(_facet1,_wordLeft+_heyW*0.88,_wordTop+14,28*(0.4+0.6*f1Env),17*(0.4+0.6*f1Env),13*f1Env,0.76*f1Env,-4,dark,-1);
double f2Env=OpticalGlintEnv((tSec-1.56)/0.41)*flareAlive;
UpdateFlareGroup(_facet2,_wordLeft+_daniX+15,_wordTop+8,33*(0.4+0.6*f2Env),20*(0.4+0.6*f2Env),15.5*f2Env,0.85*f2Env,4,dark,-1);
double f3Env=OpticalGlintEnv((tSec-1.66)/0.37)*flareAlive;
UpdateFlareGroup(_facet3,_wordLeft+_daniX+_daniW*0.86,_wordTop+10,26*(0.4+0.6*f3Env),16*(0.4+0.6*f3Env),12.5*f3Env,0.78*f3Env,0,dark,-1);
// Motes stop drawing once flight reaches about 0.45.
double moteAlive=ThemeHelper.Clamp01(1-flight*2.2);
for(int mi=0;mi<_motes.Count;mi++){
var m=_motes[mi];
double elapsedSinceSpawn=tSec-m.SpawnS;
if(tSec<1.46||moteAlive<=0.01||elapsedSinceSpawn<=0||elapsedSinceSpawn>=m.LifeS){
if(m.IsStar){m.HaloDot.Opacity=0;m.StarPath.Opacity=0;}else m.BokehDot.Opacity=0;continue;}
double r=elapsedSinceSpawn/m.LifeS;
// Progress along the launch direction is 1-(1-r^1.28)^DragPow, which covers most of the reach
// early and then slows, like drag.
double prog=1-Math.Pow(1-Math.Pow(r,1.28),m.DragPow);
// A mote launches from where the comet was at its spawn time, not where it is now, plus its
// jitter.
double spawnSweepU=EaseSweep(ThemeHelper.Clamp01((m.SpawnS-SweepStartS)/SweepDurS));
double cmx=_startSx+(_finalSx-_startSx)*spawnSweepU+m.JitX;
double cmy=_startSy+(_finalSy-_startSy)*spawnSweepU+StarArcY(spawnSweepU)+m.JitY;
double cDs=Math.Cos(m.Ang),cSn=Math.Sin(m.Ang);
double travel=3+m.Reach*prog;
double curlLat=m.Curl*Math.Pow(r,1.65),driftV=m.DriftY*Math.Pow(r,1.55);
// Rotating (travel, curl) by the launch angle makes the curl perpendicular to the flight
// direction; drift is then added straight to y.
double px=cmx+cDs*travel-cSn*curlLat;
double py=cmy+cSn*travel+cDs*curlLat+driftV;
// Opacity multiplies a ramp over the first 16% of life, a (1-r)^FadePow fade, a 0.7..1.0 twinkle
// and the global mote fade. Size shrinks linearly from 1 to ScaleEnd.
double ease=Math.Min(1,r/0.16);
double opac=Math.Pow(1-r,m.FadePow);
double twk=0.7+0.3*Math.Sin(r*m.TwinkleRad+m.TwinklePhase);
double ph=ThemeHelper.Clamp01(ease*opac*twk*moteAlive);
double lifeScale=1-(1-m.ScaleEnd)*r;
if(m.IsStar){
double glowW=m.Size*2.2*lifeScale;
m.HaloDot.Width=glowW*2;m.HaloDot.Height=glowW*2;
Canvas.SetLeft(m.HaloDot,px-glowW);Canvas.SetTop(m.HaloDot,py-glowW);
m.HaloDot.Opacity=ThemeHelper.Clamp01(0.56*ph*(dark?1:0.78));
m.StarScale.ScaleX=lifeScale;m.StarScale.ScaleY=lifeScale;
m.StarRot.Angle=m.InitRot+m.SpinDeg*prog;
m.StarTrans.X=px;m.StarTrans.Y=py;
m.StarPath.Opacity=ThemeHelper.Clamp01(0.96*ph);
}else{
double w=m.Size*lifeScale;
m.BokehDot.Width=w*2;m.BokehDot.Height=w*2;
Canvas.SetLeft(m.BokehDot,px-w);Canvas.SetTop(m.BokehDot,py-w);
m.BokehDot.Opacity=ThemeHelper.Clamp01(0.78*ph*(dark?1:0.78));}}
// The aura fades in over 0.02-0.24 s and the sparkle grows over 0.06-0.52 s. Both start 38% larger
// and shrink to normal size as the sweep completes.
double auraInP=ThemeHelper.Clamp01((tSec-0.02)/0.22);
double fullP=ThemeHelper.Clamp01((tSec-0.06)/0.46);
double fullEase=EaseSweep(fullP);
double jewelBoost=1+0.38*(1-sNorm);
// Glints at 1.56 and 1.77 s make the jewel flash larger and twist by +9 and -6 degrees, on top of
// one full turn over the sweep.
double coreW=OpticalGlintEnv((tSec-1.56)/0.35);
double tailW=OpticalGlintEnv((tSec-1.77)/0.35);
double flareSpark=Math.Max(coreW,tailW*0.94)*(1-flight);
double auraIntensity=OpticalGlintEnv((tSec-0.12)/0.46)*(1-sNorm*0.75);
double auraO=ThemeHelper.Clamp01((dark?0.42:0.28)*auraInP*(1-flight));
double auraSz=46*jewelBoost;_jewelAura.Width=auraSz;_jewelAura.Height=auraSz;
Canvas.SetLeft(_jewelAura,cometX-auraSz*0.5);Canvas.SetTop(_jewelAura,cometY-auraSz*0.5);
_jewelAura.Opacity=auraO;
double starS=fullEase*jewelBoost*(1+0.2*flareSpark);
_jewelScale.ScaleX=starS;_jewelScale.ScaleY=starS;
_jewelRotate.Angle=360*sNorm+(9*coreW-6*tailW)*(1-flight);
_jewelTranslate.X=cometX;_jewelTranslate.Y=cometY;
// Opacity saturates at fullP≈0.45, about 0.27 s, well before the scale finishes.
_jewelPath.Opacity=ThemeHelper.Clamp01(fullP*2.2);
// The main flare follows the greater of two envelopes: an early glint that falls to zero once sRaw
// reaches 0.4 (about 0.92 s), and the landing spark.
double mainEnv=Math.Max(auraIntensity*0.85*Math.Max(0,1-sRaw*2.5),flareSpark);
// The ring expands once between 1.56 and 2.08 s; at other times -1 hides it.
double ringProg=tSec>=1.56&&tSec<=2.08?(tSec-1.56)/0.52:-1;
UpdateFlareGroup(_mainFlare,cometX,cometY,58*(0.36+0.64*mainEnv),36*(0.36+0.64*mainEnv),27*(0.5+0.5*mainEnv),mainEnv,0,dark,ringProg);
// The callback runs at 2.08 s, so the caller's crossfade overlaps this window's own fade.
if(tSec>=2.08&&!_crossfadeFired){_crossfadeFired=true;
if(_onStartCrossfade!=null)_onStartCrossfade();}
if(tSec>=2.08){
// The whole root fades by smoothstep over 0.46 s, then Close runs, which also detaches the frame
// handler through Closed.
double fadeOut=ThemeHelper.Clamp01((tSec-2.08)/0.46);
double veilVoid=fadeOut*fadeOut*(3-2*fadeOut);
_rootGrid.Opacity=1-veilVoid;
if(fadeOut>=1)Close();}}
/// <summary>
/// Transforms for one wake slice; each ellipse is scaled, then rotated, then translated.
/// </summary>
sealed class WakeSegment{
public Ellipse Outer,Core;
public ScaleTransform OuterScale;public RotateTransform OuterRot;public TranslateTransform OuterTrans;
public ScaleTransform CoreScale;public RotateTransform CoreRot;public TranslateTransform CoreTrans;}
/// <summary>
/// Random launch parameters for one mote, set once in the constructor, plus the shapes it drives: a
/// halo and star path for stars, or a single bokeh dot otherwise.
/// </summary>
sealed class FireworkMote{
public double Ang,Reach,SpawnS,LifeS,DragPow,Curl,DriftY,JitX,JitY;
public bool IsStar;
public double Size,ScaleEnd,FadePow,InitRot,SpinDeg,TwinkleRad,TwinklePhase;
public bool Cool;
public Ellipse HaloDot,BokehDot;
public System.Windows.Shapes.Path StarPath;
public ScaleTransform StarScale;public RotateTransform StarRot;public TranslateTransform StarTrans;}
/// <summary>
/// Parts of one flare, built by CreateFlareGroup and laid out by UpdateFlareGroup; Ring stays null
/// unless it was requested.
/// </summary>
sealed class OpticalFlareGroup{
public Canvas Root;
public TranslateTransform Pos;public RotateTransform Tilt;
public Ellipse Ring,Bloom,Core;
public Ellipse HRay;public ScaleTransform HScale;
public Ellipse VRay;public ScaleTransform VScale;
public Ellipse D1Ray;public ScaleTransform D1Scale;
public Ellipse D2Ray;public ScaleTransform D2Scale;}
/// <summary>
/// One animated letter: its path, resting position, scale pivot, start time, and the transforms the
/// frame handler changes.
/// </summary>
sealed class GlyphSlot{
public FrameworkElement Visual;
public double HomeX,HomeY,CenterOffsetX,CenterOffsetY,StartS;
public ScaleTransform Scale;public TranslateTransform Trans;}}}
