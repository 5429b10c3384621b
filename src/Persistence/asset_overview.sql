-- The stored asset overviews that PersistenceManager reads.
CREATE TABLE IF NOT EXISTS asset_overview (
    device_model text NOT NULL,
    event_source text,
    diags_tool_type text
);
