/*
 * Defines the object model that XmlSerializer turns into an NUnit-style test-results document. A
 * testresults root holds an environment snapshot and one top-level testsuite, and each suite's
 * results list nests further suites and testcase leaves. Counts and durations are not stored on
 * suites or on the root; they are computed on every read by walking the tree, and each testcase
 * contributes 0 or 1 to a count by exact match on its result string. Message and stack-trace text
 * is written as CDATA through paired string and XmlCDataSection properties over shared fields.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace uUnit.Xml
{

/// <summary>
/// Snapshot written as attributes of the environment element. Apart from unity-version, each getter
/// reads the live process or Unity state at the moment of serialization, and the value a setter
/// stores is not what the getter returns, so the XML always reports the machine that is writing it.
/// </summary>
public class environment {

    private string _uUnitVersion;
    private string _clrversion;
    private string _osversion;
    private string _platform;
    private string _cwd;
    private string _machinename;
    private string _user;
    private string _userdomain;
    private string _unityversion;

    /// <summary>
    /// Four-part version string of the assembly that defines this class.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("uunit-version")]
    public string uUnitVersion
    {
        get
        {
            return typeof(environment).Assembly.GetName().Version.ToString();
        }
        set
        {
            _uUnitVersion = value;
        }
        
    }

    /// <summary>
    /// Version of the common language runtime that is running this code.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("clr-version")]
    public string Clrversion
    {
        get
        {
            return Environment.Version.ToString();
        }
        set
        {
            _clrversion = value;
        }
    }

    /// <summary>
    /// VersionString gives the full operating-system description text, not only the numeric
    /// version.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("os-version")]
    public string osversion
    {
        get
        {
            return Environment.OSVersion.VersionString;
        }
        set
        {
            _osversion = value;
        }
    }

    /// <summary>
    /// Name of the Application.platform enum value for the running player or editor.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string platform
    {
        get
        {
            return Application.platform.ToString();
        }
        set
        {
            _platform = value;
        }
    }

    /// <summary>
    /// Working directory of the process when the document is serialized.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string cwd
    {
        get
        {
            return Environment.CurrentDirectory;
        }
        set
        {
            _cwd = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute("machine-name")]
    public string machinename
    {
        get
        {
            return Environment.MachineName;
        }
        set
        {
            _machinename = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string user
    {
        get
        {
            return Environment.UserName;
        }
        set
        {
            _user = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute("user-domain")]
    public string userdomain
    {
        get
        {
            return Environment.UserDomainName;
        }
        set
        {
            _userdomain = value;
        }
    }

    /// <summary>
    /// The only property here that returns what was assigned. It stays null until set, and
    /// XmlSerializer leaves a null attribute out of the XML.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("unity-version")]
    public string unityversion
    {
        get
        {
            return _unityversion;
        }
        set
        {
            _unityversion = value;
        }
    }
}

/// <summary>
/// Wrapper whose constructor creates the list, so categories can be added at once without a null
/// check.
/// </summary>
public class categories {
    
    private System.Collections.Generic.List<category> categoryField;

    public categories() {
        this.categoryField = new System.Collections.Generic.List<category>();
    }
    
    public System.Collections.Generic.List<category> category {
        get {
            return this.categoryField;
        }
        set {
            this.categoryField = value;
        }
    }
}

/// <summary>
/// name has no XML attribute mapping, so it is written as a child element rather than an attribute.
/// </summary>
public class category {
    
    private string nameField;
    
    public string name
    {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
}

/// <summary>
/// Failure details. The string properties are meant for code, and the CData properties are what the
/// serializer writes; both pairs share the same backing fields.
/// </summary>
public class failure {

    private string stacktraceField;

    private string messageField;

    /// <summary>
    /// Kept out of the XML so the text is written only once, through CDataMessage.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public string message
    {
        get
        {
            return messageField;
        }
        set
        {
            messageField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public string stacktrace
    {
        get
        {
            return stacktraceField;
        }
        set
        {
            stacktraceField = value;
        }
    }

    /// <summary>
    /// Wraps the message in a CDATA section so characters such as &lt; and &amp; appear unescaped.
    /// Each read builds a new XmlDocument only to act as a factory for the node. The setter copies
    /// the section's text and requires a non-null section.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("message")]
    public System.Xml.XmlCDataSection CDataMessage
    {
        get
        {
            XmlDocument doc = new XmlDocument();
            return doc.CreateCDataSection(messageField );
        }
        set
        {
            messageField = value.Value;
        }
    }
    
    /// <summary>
    /// Same CDATA treatment for the stack trace, written under the element name stack-trace.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("stack-trace")]
    public System.Xml.XmlCDataSection CDataStackTrace
    {
        get
        {
            XmlDocument doc = new XmlDocument();
            return doc.CreateCDataSection(stacktraceField);
        }
        set
        {
            stacktraceField = value.Value;
        }
    }
}

/// <summary>
/// Reason text for a test case, written as a CDATA message element in the same way as failure.
/// </summary>
public class reason {

    private string messageField;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public string message
    {
        get
        {
            return messageField;
        }
        set
        {
            messageField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("message")]
    public System.Xml.XmlCDataSection CDataMessage
    {
        get
        {
            XmlDocument doc = new XmlDocument();
            return doc.CreateCDataSection(messageField );
        }
        set
        {
            messageField = value.Value;
        }
    }
}

/// <summary>
/// Root of the document. The constructor creates the top-level suite and the environment, so
/// neither starts out null. Every summary count is read from that suite at the moment it is
/// serialized, which walks the whole tree once for each attribute.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="test-results")]
public class testresults {
    
    private testsuite testsuiteField;
    private environment environmentField;
    private string nameField;
    
    private int totalField;
    
    private int errorsField;
    
    private int failuresField;
    
    private int inconclusiveField;
    
    private int notrunField;
    
    private int ignoredField;
    
    private int skippedField;

    private int invalidField;

    private string dateField;

    private string timeField;

    public testresults() {
        this.testsuiteField = new testsuite();
        this.environmentField = new environment();
    }
    
    /// <summary>
    /// The setter ignores its value. XmlSerializer only writes properties that have both accessors,
    /// so the empty setter lets the constructor's environment be written, while an environment read
    /// back from XML is dropped.
    /// </summary>
    public environment environment {
        get {
            return this.environmentField;
        }
        set {
        }
    }

    [System.Xml.Serialization.XmlElementAttribute(ElementName="test-suite")]
    public testsuite testsuite {
        get {
            return this.testsuiteField;
        }
        set {
            this.testsuiteField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <summary>
    /// Number of test cases anywhere below the suite, one per case. Its empty setter follows the
    /// same serializer rule as environment, so a value read back from XML is discarded.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int total {
        get {
            return this.testsuiteField.TotalTests;
        }
        set {
        }
    }
    
    /// <summary>
    /// Cases whose result is exactly "Error".
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int errors {
        get {
            return this.testsuiteField.TotalErrors;
        }
        set {
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int failures {
        get {
            return this.testsuiteField.TotalFailures;
        }
        set {
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int inconclusive {
        get {
            return this.testsuiteField.TotalInconclusive;
        }
        set {
        }
    }
    
    /// <summary>
    /// Counts both Pending and Ignored cases, so an ignored case also appears in ignored and in
    /// skipped.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("not-run")]
    public int notrun {
        get {
            return this.testsuiteField.TotalNotRun;
        }
        set {
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int ignored {
        get {
            return this.testsuiteField.TotalIgnored;
        }
        set {
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int skipped {
        get {
            return this.testsuiteField.TotalSkipped;
        }
        set {
        }
    }
    
    /// <summary>
    /// Always 0, because every testcase reports 0 invalid and the suites only add those values up.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int invalid
    {
        get
        {
            return this.testsuiteField.TotalInvalid;
        }
        set
        {
        }
    }
    
    /// <summary>
    /// date and time are kept as the strings given; no format is applied here.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string date
    {
        get
        {
            return this.dateField;
        }
        set
        {
            this.dateField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string time
    {
        get
        {
            return this.timeField;
        }
        set
        {
            this.timeField = value;
        }
    }
}

/// <summary>
/// Ordered children of a suite. The two element attributes write testsuite items as test-suite and
/// testcase items as test-case; an item of any other type has no element mapping and cannot be
/// serialized.
/// </summary>
public class results {
    
    private System.Collections.Generic.List<object> itemsField;
    
    public results() {
        this.itemsField = new System.Collections.Generic.List<object>();
    }
    
    [System.Xml.Serialization.XmlElementAttribute(ElementName="test-suite", Type=typeof(testsuite))]
    [System.Xml.Serialization.XmlElementAttribute(ElementName="test-case", Type=typeof(testcase))]
    public System.Collections.Generic.List<object> Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}

/// <summary>
/// Leaf node. Its count properties turn the result string into 0 or 1 by exact, case-sensitive
/// comparison, so a result such as "failure" counts toward no total except TotalTests.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(TypeName="test-case")]
public class testcase {
    
    private failure failureField;
    
    private reason reasonField;
    
    private System.Collections.Generic.List<category> categoriesField;

    private string nameField;
    
    private string descriptionField;

    private string successField;

    private string resultField;

    private decimal timeField;

    private string executedField;

    private string assertsField;

    private System.Collections.Generic.List<testsuite> testSuitesField;
    
    public testcase() {
        this.categoriesField = new System.Collections.Generic.List<category>();
    }
    
    /// <summary>
    /// Written as a categories element with one category child per item; null items are left out
    /// rather than written as nil.
    /// </summary>
    [System.Xml.Serialization.XmlArrayAttribute()]
    [System.Xml.Serialization.XmlArrayItemAttribute("category", IsNullable=false)]
    public System.Collections.Generic.List<category> categories {
        get {
            return this.categoriesField;
        }
        set {
            this.categoriesField = value;
        }
    }
    
    /// <summary>
    /// failure and reason stay null unless assigned, and a null element is omitted from the XML.
    /// </summary>
    public failure failure 
    {
        get {
            return this.failureField;
        }
        set {
            this.failureField = value;
        }
    }
    
    public reason reason {
        get {
            return this.reasonField;
        }
        set {
            this.reasonField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string success {
        get {
            return this.successField;
        }
        set {
            this.successField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string result{
        get
        {
            return this.resultField;
        }
        set
        {
            this.resultField = value;
        }
    }

    /// <summary>
    /// Duration as assigned; a suite's time is the sum of these values.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal time
    {
        get
        {
            return this.timeField;
        }
        set
        {
            this.timeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string executed
    {
        get
        {
            return this.executedField;
        }
        set
        {
            this.executedField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string asserts
    {
        get
        {
            return this.assertsField;
        }
        set
        {
            this.assertsField = value;
        }
    }

    /// <summary>
    /// Every case counts once toward the test total, whatever its result.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalTests
    {
        get
        {
            return 1;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalErrors
    {
        get
        {
            return this.result == "Error" ? 1 : 0;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalFailures
    {
        get
        {
            return this.result == "Failure" ? 1 : 0;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalInconclusive
    {
        get
        {
            return this.result == "Inconclusive" ? 1 : 0;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalIgnored
    {
        get
        {
            return this.result == "Ignored" ? 1 : 0;
        }
    }

    /// <summary>
    /// An ignored case adds 1 here and also to TotalIgnored and TotalSkipped. For example, cases
    /// with results Failure, Ignored and Pending give total 3, failures 1, ignored 1, skipped 1 and
    /// not-run 2.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalNotRun
    {
        get
        {
            return (this.result == "Pending" || this.result == "Ignored") ? 1 : 0;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalSkipped
    {
        get
        {
            return this.result == "Ignored" ? 1 : 0;
        }
    }

    /// <summary>
    /// Always 0 for a single case.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalInvalid
    {
        get
        {
            return 0;
        }
    }
}

/// <summary>
/// Inner node whose results hold nested suites and cases. The time property and every Total*
/// property recurse through those children on each read, and nothing is cached, so a deep tree is
/// walked again for every property read.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(TypeName="test-suite")]
public class testsuite {
    
    private System.Collections.Generic.List<category> categoriesField;
    
    private results resultsField;

    private string nameField;

    private string descriptionField;

    private string successField;

    private decimal timeField;

    private string assertsField;

    private string resultField;

    private bool executedField;

    private string typeField;

    private testsuite _parent;

    private testresults _root;

    public testsuite() {
        this.categoriesField = new System.Collections.Generic.List<category>();
        this.resultsField = new results();
    }

    /// <summary>
    /// Parent and Root are back-links kept out of the XML; serializing them would lead from a child
    /// back up to its ancestors.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public testsuite Parent {
        get {
            return this._parent;
        }
        set {
            this._parent = value;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public testresults Root {
        get {
            return this._root;
        }
        set {
            this._root = value;
        }
    }
    
    /// <summary>
    /// With only the item attribute, the list is written as a categories element holding one
    /// category element per item.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("category", IsNullable=false)]
    public System.Collections.Generic.List<category> categories {
        get {
            return this.categoriesField;
        }
        set {
            this.categoriesField = value;
        }
    }

    public results results {
        get {
            return this.resultsField;
        }
        set {
            this.resultsField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }

    /// <summary>
    /// The bool itself is not serialized; executedDisplay writes it as text instead.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool executed {
        get {
            return this.executedField;
        }
        set {
            this.executedField = value;
        }
    }
    /// <summary>
    /// Written as a child element, unlike the executed attribute on testcase. The setter uses
    /// bool.Parse, which accepts true or false in any letter case and throws FormatException on any
    /// other text.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("executed")]
    public string executedDisplay{
        get{
            return this.executedField ? "True" : "False";
        }
        set
        {
            this.executedField = bool.Parse(value);
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string result {
        get {
            return this.resultField;
        }
        set {
            this.resultField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string success {
        get {
            return this.successField;
        }
        set {
            this.successField = value;
        }
    }

    /// <summary>
    /// Sum of the children's times, including those of nested suites. For example, a case of 0.5
    /// plus a child suite holding cases of 0.25 and 1.0 gives 1.75, with no rounding drift because
    /// the values are decimal. The setter drops assigned values, so only the computed sum is
    /// written.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal time
    {
        get
        {
            decimal time = 0;
            foreach (object o in this.results.Items)
            {
                // Neither class derives from the other, so each item matches at most one of the
                // two checks, and an item of any other type adds nothing.
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    time += suite.time;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    time += tcase.time;
                }
            }
            return time;
        }
        set
        {
        }
    }

    /// <summary>
    /// Counts cases only: a nested suite adds its own case count rather than 1 for itself, so an
    /// empty suite adds 0.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalTests {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalTests;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalTests;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Recursive sum of cases whose result is exactly "Error".
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalErrors
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalErrors;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalErrors;
                }
            }
            return total;
        }
    }


    /// <summary>
    /// Recursive sum of cases whose result is exactly "Failure".
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalFailures
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalFailures;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalFailures;
                }
            }
            return total;
        }
    }


    /// <summary>
    /// Recursive sum of cases whose result is exactly "Inconclusive".
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalInconclusive
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalInconclusive;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalInconclusive;
                }
            }
            return total;
        }
    }


    /// <summary>
    /// Recursive sum of Pending and Ignored cases.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalNotRun
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalNotRun;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalNotRun;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Recursive sum of cases whose result is exactly "Ignored".
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalIgnored
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalIgnored;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalIgnored;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Counts the same cases as TotalIgnored, because a case reports skipped only when its result
    /// is "Ignored".
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalSkipped
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalSkipped;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalSkipped;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Stays 0 at every level, because each case contributes 0.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int TotalInvalid
    {
        get
        {
            int total = 0;
            foreach (object o in this.results.Items)
            {
                if (o is testsuite)
                {
                    testsuite suite = o as testsuite;
                    total += suite.TotalInvalid;
                }
                if (o is testcase)
                {
                    testcase tcase = o as testcase;
                    total += tcase.TotalInvalid;
                }
            }
            return total;
        }
    }
    /// <summary>
    /// Kept as the string given; unlike time and the counts, it is not summed from the children.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string asserts
    {
        get
        {
            return this.assertsField;
        }
        set
        {
            this.assertsField = value;
        }
    }
}

}
