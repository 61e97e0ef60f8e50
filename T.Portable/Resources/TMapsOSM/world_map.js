// The map's default outline, which TMapsOSM loads with its scripts and SfMap draws when no GeoJson
// is set: a GeoJSON FeatureCollection holding one feature, the world's extent.
var world_map = {
    type: 'FeatureCollection',
    features: [{
        type: 'Feature',
        properties: { name: 'World' },
        geometry: {
            type: 'Polygon',
            coordinates: [[[-180, -85], [180, -85], [180, 85], [-180, 85], [-180, -85]]]
        }
    }]
};
