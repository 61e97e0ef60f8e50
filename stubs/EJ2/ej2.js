// Stand-in for the Syncfusion EJ2 components the controls drive (CircularGauge, Maps, PdfViewer).
// The real package is browser code that needs a DOM, which this page (Jint, see stubs/OpenSilver)
// has not, so every "Libraries/ej2..." script of the controls resolves to this file. Each component
// keeps its options as its own properties, with the default sub-objects the controls write into,
// and renders plainly: the gauge its axis labels, the map its navigation lines. Like EJ2, a
// component renders again after its properties change, on a later turn of the page: here the host
// runs that turn with ej.flush(). Every instance is kept in ej.instances.
var ej = (typeof ej !== 'undefined') ? ej : (function () {
    var instances = [];

    function snapshot(component) {
        return JSON.stringify(component, function (key, value) { return key === 'rendered' ? undefined : value; });
    }

    function define(name, defaults, render) {
        function Component(options) {
            for (var key in options) this[key] = options[key];
            defaults(this);
            instances.push(this);
        }
        Component.prototype.kind = name;
        Component.prototype.appendTo = function (selector) {
            this.element = selector;
            this.refresh();
        };
        // Leaves its element and the page.
        Component.prototype.destroy = function () {
            instances.splice(instances.indexOf(this), 1);
            this.element = undefined;
        };
        Component.prototype.refresh = function () {
            render(this);
            Object.defineProperty(this, 'renderedState', { value: snapshot(this), writable: true, configurable: true, enumerable: false });
        };
        return Component;
    }

    function gaugeDefaults(gauge) {
        gauge.titleStyle = gauge.titleStyle || {};
        (gauge.axes = gauge.axes || [{}]).forEach(function (axis) {
            axis.lineStyle = axis.lineStyle || {};
            axis.labelStyle = axis.labelStyle || {};
            axis.labelStyle.font = axis.labelStyle.font || {};
            axis.majorTicks = axis.majorTicks || {};
            axis.minorTicks = axis.minorTicks || {};
            (axis.pointers = axis.pointers || []).forEach(function (pointer) {
                pointer.cap = pointer.cap || {};
                pointer.animation = pointer.animation || {};
            });
            axis.ranges = axis.ranges || [];
        });
    }

    // One label of axes[0] from minimum to maximum by majorTicks.interval, each passed to
    // axisLabelRender, which may change its text.
    function renderGauge(gauge) {
        var axis = gauge.axes[0], labels = [];
        var minimum = axis.minimum === undefined ? 0 : axis.minimum;
        var maximum = axis.maximum === undefined ? 100 : axis.maximum;
        var interval = axis.majorTicks.interval;
        if (interval > 0) {
            for (var value = minimum; value <= maximum; value += interval) {
                var args = { value: value, text: String(value) };
                if (gauge.axisLabelRender) gauge.axisLabelRender(args);
                labels.push(String(args.text));
            }
        }
        gauge.rendered = { labels: labels };
    }

    // Each navigation line gets a view of itself as its properties, as EJ2's child objects have.
    function renderMap(map) {
        map.layers.forEach(function (layer) {
            (layer.navigationLineSettings || []).forEach(function (line) {
                Object.defineProperty(line, 'properties', { value: line, enumerable: false, configurable: true });
            });
        });
    }

    var Maps = define('Maps', function () { }, renderMap);
    Maps.prototype.zoomToCoordinates = function (minLatitude, minLongitude, maxLatitude, maxLongitude) {
        this.zoomBounds = { minLatitude: minLatitude, minLongitude: minLongitude, maxLatitude: maxLatitude, maxLongitude: maxLongitude };
    };

    return {
        instances: instances,
        // The page's later turn: renders again each component whose properties changed.
        flush: function () {
            instances.forEach(function (component) {
                if (component.element !== undefined && snapshot(component) !== component.renderedState) component.refresh();
            });
        },
        circulargauge: { CircularGauge: define('CircularGauge', gaugeDefaults, renderGauge) },
        maps: { Maps: Maps },
        pdfviewer: { PdfViewer: define('PdfViewer', function () { }, function () { }) }
    };
})();
